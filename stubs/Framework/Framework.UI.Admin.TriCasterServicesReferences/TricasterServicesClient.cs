// Stand-in for the generated web-service client of the online registration (licence) server (outside
// service): the server refuses every registration, so no code is ever returned.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Framework.UI.Admin.TriCasterServicesReferences
{
    [ServiceContract]
    public interface ITricasterServices
    {
        [OperationContract]
        string Register(string serialNo, string productId);
    }

    public class TricasterServicesClient : ClientBase<ITricasterServices>
    {
        public TricasterServicesClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public event EventHandler<RegisterCompletedEventArgs> RegisterCompleted;

        public string Register(string serialNo, string productId)
        {
            throw Refusal(serialNo);
        }

        public void RegisterAsync(string serialNo, string productId)
        {
            RegisterCompleted?.Invoke(this, new RegisterCompletedEventArgs(null, Refusal(serialNo), false, null));
        }

        private static Exception Refusal(string serialNo)
        {
            return new FaultException("Registration refused for serial " + serialNo + ".");
        }
    }
}
