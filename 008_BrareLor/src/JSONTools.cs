/*
 * Converts BaseAspenMessage objects to and from JSON text. Serialization writes compact JSON with
 * Microsoft-style dates and, by default, a "$type" entry naming each object's .NET type.
 * Deserialization reads that entry back to build the right subclass, so both sides must agree on
 * including type names. ObjectToJSON and JSONToObject catch exceptions, report them through a ref
 * string and return null, while JSONToObjectNoType lets them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

//json and datetimes
//http://stackoverflow.com/questions/6293070/deserializing-from-newtonsoft-to-microsoft-json-causes-offset-to-change

namespace BrareLor
{
    public class JSONTools
    {
		/// <summary>
		/// Created on the first ObjectToJSON call and reused afterwards; each call overwrites its
		/// TypeNameHandling from includeType.
		/// </summary>
		public static JsonSerializerSettings _microsoftDateFormatSettings;
		public static MembaseJsonSerializer<BaseAspenMessage> _szJSON;

		/// <summary>
		/// Returns the JSON text, or null after storing the exception text in strError; strError is
		/// left unchanged on success. With includeType false there is no "$type" entry, so
		/// JSONToObject cannot rebuild the subclass.
		/// </summary>
		public static string ObjectToJSON(BaseAspenMessage msg, ref string strError, bool includeType = true)
        {
            string ret = null;
            try
            {
                if (_microsoftDateFormatSettings == null)
                {
                  _microsoftDateFormatSettings = new JsonSerializerSettings
                    {
                        TypeNameHandling = TypeNameHandling.All,
                        DateFormatHandling = DateFormatHandling.MicrosoftDateFormat
                    };
                }

                // The serializer below uses this local value, not the static settings object.
                TypeNameHandling typeNames = TypeNameHandling.All;

                if (includeType == false)
                {
					_microsoftDateFormatSettings.TypeNameHandling = TypeNameHandling.None;
					typeNames = TypeNameHandling.None;
                }

                else
                {
                    _microsoftDateFormatSettings.TypeNameHandling = TypeNameHandling.All;
                }


                StringWriter sw = new StringWriter(new StringBuilder());
                using (JsonWriter writer = new JsonTextWriter(sw))
                {

					// Dates are written as \/Date(milliseconds)\/ strings, with an offset suffix
					// for local times, instead of ISO 8601 text.
					JsonSerializer js = new JsonSerializer
                   {
                       Formatting = Formatting.None, //Never caused the client DeSerialize to bork
                       TypeNameHandling = typeNames,
                       DateFormatHandling = DateFormatHandling.MicrosoftDateFormat   
                    };

					js.Serialize(writer, msg);
                    ret = sw.ToString();
                }
                return ret;
            }
            catch (Exception ex)
            {
				strError = ex.ToString();
            }

            return null;

		}

		/// <summary>
		/// Builds the subclass named by the JSON's "$type" entry; input without that entry fails,
		/// because the abstract base cannot be created. On failure the error text gets a
		/// "JSONToObject: " prefix, goes to strError and the debug output, and null is returned.
		/// </summary>
		public static BaseAspenMessage JSONToObject(string json, ref string strError)
		{
			try
			{
				if (_szJSON == null)
				{
					//create membase json object
					_szJSON = new MembaseJsonSerializer<BaseAspenMessage>(new DynamicContractResolver());
				}


				return _szJSON.FromJson<BaseAspenMessage>(json);
			}
			catch (Exception ex)
			{
				strError = string.Format("JSONToObject: {0}", ex.ToString());
				System.Diagnostics.Debug.Write(strError);
			}

			return null;
		}

		/// <summary>
		/// Reads a flat JSON object into string pairs; strError is never set, and parse errors
		/// reach the caller.
		/// </summary>
		public static Dictionary<string, string> JSONToObjectNoType(string json, ref string strError)
		{
			return JObject.Parse(json).ToObject<Dictionary<string, string>>();
		}
    }


	public class MembaseJsonSerializer<T> 
	{
		IContractResolver resolver;

		public MembaseJsonSerializer(IContractResolver resolver)
		{
			this.resolver = resolver;
		}


		/// <summary>
		/// R must be T or derive from it, otherwise NotImplementedException is thrown; the argument
		/// is turned into text with ToString, so pass the JSON string itself.
		/// </summary>
		public R FromJson<R>(object json)
		{
			if (typeof(T).IsAssignableFrom(typeof(R)))
			{
				return (R)JsonConvert.DeserializeObject(json.ToString(), typeof(R), new JsonSerializerSettings
				{
					ContractResolver=resolver,
					TypeNameHandling = TypeNameHandling.All
				});
			}

			throw new NotImplementedException("Type is not assignable.");
		}

		/// <summary>
		/// Checks the runtime type of obj against T; a null obj throws at GetType before any
		/// serialization.
		/// </summary>
		public string ToJson(object obj)
		{
			if (typeof(T).IsAssignableFrom(obj.GetType()))
			{
				return JsonConvert.SerializeObject(obj, Formatting.None, new JsonSerializerSettings
				{
					ContractResolver = resolver,
					TypeNameHandling = TypeNameHandling.All
				});
			}

			throw new NotImplementedException("Type is not assignable.");
		}
	}

	/// <summary>
	/// Its only override calls the base, so properties are chosen exactly as
	/// DefaultContractResolver chooses them.
	/// </summary>
	public class DynamicContractResolver : DefaultContractResolver
	{
		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			return base.CreateProperties(type, memberSerialization);
		}
	}
}
