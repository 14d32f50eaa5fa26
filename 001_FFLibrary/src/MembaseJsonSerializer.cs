/*
 * JSON reader and writer bounded by T. Both directions check the requested or actual type against
 * T before calling Json.NET with type names embedded, and they throw NotImplementedException when
 * the check fails. When reading, every $type name goes through FFLibraryTypeBinder, which admits
 * only message-assembly types, primitives, strings, DateTime, and arrays or List<> built from
 * those.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;

namespace FFLibrary
{
    public class MembaseJsonSerializer<T>
    {
        IContractResolver resolver;

        public MembaseJsonSerializer(IContractResolver resolver)
        {
            this.resolver = resolver;
        }



        /// <summary>
        /// json is read through ToString, so a JSON string works directly. R must be T or derived
        /// from it; for example, FromJson&lt;BaseFFLibraryMessage&gt; on a BaseFFLibraryMessage
        /// serializer passes the check.
        /// </summary>
        public R FromJson<R>(Object json)
        {
            if (typeof(T).IsAssignableFrom(typeof(R)))
            {
                return (R)(Object)JsonConvert.DeserializeObject(json.ToString(), new JsonSerializerSettings() { ContractResolver = resolver, TypeNameHandling = TypeNameHandling.All, Binder = new FFLibraryTypeBinder() });
            }
            else
            {
                throw new NotImplementedException("Type is not assignable.");
            }
        }
        public String ToJson(Object obj)
        {
            if (typeof(T).IsAssignableFrom(obj.GetType()))
            {
                // Writing sets no binder, so type names are not filtered on output.
                return JsonConvert.SerializeObject(obj, Formatting.None, new JsonSerializerSettings() { ContractResolver = resolver, TypeNameHandling = TypeNameHandling.All });
            }
            else
            {
                throw new NotImplementedException("Type is not assignable.");
            }


        }

    }

    internal class FFLibraryTypeBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = base.BindToType(assemblyName, typeName);
            if (!IsAllowed(type))
                throw new JsonSerializationException(string.Format("Type {0} is not allowed.", typeName));
            return type;
        }

        /// <summary>
        /// The check is recursive. For example, List&lt;int[]&gt; passes: List&lt;&gt; unwraps to
        /// int[], and the array unwraps to int, which is primitive. A null type is refused.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            if (type == null)
                return false;
            if (type.Assembly == typeof(BaseFFLibraryMessage).Assembly)
                return true;
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments().All(IsAllowed);
            return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime);
        }
    }

}
