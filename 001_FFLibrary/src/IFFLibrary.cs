/*
 * WCF contract with one operation exchanging JSON message text.
 */
using System.ServiceModel;

namespace FFLibrary
{
    # region WCF
    [ServiceContract]
    public interface IFFLibrary
    {

        [OperationContract]
        string PutCommand(string jSONReq);

    }
    #endregion

}
