/*
 * Contract resolver that passes property discovery straight through to Json.NET's default;
 * JSONToObject hands it to MembaseJsonSerializer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace FFLibrary
{
    public class DynamicContractResolver : DefaultContractResolver
    {

        public DynamicContractResolver() :
            base()
        {
        }

        /// <summary>
        /// Returns the base result unchanged, so members are chosen exactly as
        /// DefaultContractResolver would.
        /// </summary>
        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            return base.CreateProperties(type, memberSerialization);
        }
    }
}
