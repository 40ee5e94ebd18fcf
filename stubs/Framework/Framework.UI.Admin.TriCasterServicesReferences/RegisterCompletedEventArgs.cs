// Stand-in for the generated completion arguments of the registration web service call (outside service).
using System;
using System.ComponentModel;

namespace Framework.UI.Admin.TriCasterServicesReferences
{
    public class RegisterCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] _results;

        public RegisterCompletedEventArgs(object[] results, Exception error, bool cancelled, object userState) : base(error, cancelled, userState)
        {
            _results = results;
        }

        public string Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return (string)_results[0];
            }
        }
    }
}
