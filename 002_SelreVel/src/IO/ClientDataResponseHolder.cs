/*
 * Has no fields; only a public parameterless constructor is declared.
 */
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace SelreVel.IO
{
    public class ClientDataResponseHolder
    {
	    public ClientDataResponseHolder() { }

    }
}
