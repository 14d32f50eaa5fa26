using System.ServiceModel;

namespace SelreVel.Core.AspenService
{
    /// <summary>The web service's one operation: a request string in, a reply string out (see AspenWSIO).</summary>
    [ServiceContract(ConfigurationName = "AspenService.connect_PortType")]
    public interface connect_PortType
    {
        [OperationContract(Action = "connect", ReplyAction = "*")]
        string connect(string request);
    }

    /// <summary>SOAP client of connect_PortType; the endpoint comes from configuration by name, or with an explicit address.</summary>
    public class connect_PortTypeClient : ClientBase<connect_PortType>, connect_PortType
    {
        public connect_PortTypeClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        public connect_PortTypeClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public string connect(string request)
        {
            return Channel.connect(request);
        }
    }
}
