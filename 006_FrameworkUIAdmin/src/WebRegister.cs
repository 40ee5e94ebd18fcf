/*
 * Requests a registration code for a serial number and product id from a web service, either by a
 * blocking call or asynchronously, and stores the answer in Code. The timeout properties read and
 * write the client's binding directly, and Dispose closes the client if it is open.
 */
using System;
using System.ServiceModel;
using Framework.UI.Admin.TriCasterServicesReferences;

namespace Framework.UI.Admin
{
  public class WebRegister : IDisposable
  {
    public TimeSpan SendTimeOut
    {
      get { return _client.ChannelFactory.Endpoint.Binding.SendTimeout; }
      // Negative values are ignored; the other timeouts follow the same rule.
      set { if (value >= TimeSpan.Zero) _client.ChannelFactory.Endpoint.Binding.SendTimeout = value; }
    }

    public TimeSpan CloseTimeOut
    {
      get { return _client.ChannelFactory.Endpoint.Binding.CloseTimeout; }
      set { if (value >= TimeSpan.Zero) _client.ChannelFactory.Endpoint.Binding.CloseTimeout = value; }
    }

    public TimeSpan OpenTimeOut
    {
      get { return _client.ChannelFactory.Endpoint.Binding.OpenTimeout; }
      set { if (value >= TimeSpan.Zero) _client.ChannelFactory.Endpoint.Binding.OpenTimeout = value; }
    }

    public TimeSpan ReceiveTimeOut
    {
      get { return _client.ChannelFactory.Endpoint.Binding.ReceiveTimeout; }
      set { if (value >= TimeSpan.Zero) _client.ChannelFactory.Endpoint.Binding.ReceiveTimeout = value; }
    }

    public bool Async { get; set; }
    public string Code { get; private set; }

    private TricasterServicesClient _client;
    private bool _Disposed;

    public WebRegister(string endPointAddress)
    {
      var wsBinding = new WSHttpBinding(SecurityMode.None);
      wsBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
      // Send and receive timeouts are extended one minute beyond the binding's defaults.
      wsBinding.SendTimeout = wsBinding.SendTimeout.Add(new TimeSpan(0,1,0));
	  wsBinding.ReceiveTimeout = wsBinding.ReceiveTimeout.Add(new TimeSpan(0,1,0));
      var ep = new EndpointAddress(endPointAddress);
      _client = new TricasterServicesClient(wsBinding, ep);
      _client.RegisterCompleted += _client_RegisterCompleted;
      // Asynchronous registration is the default.
      Async = true;
    }

    /// <summary>
    /// Completion handler for the asynchronous call: it closes the client, then either rethrows the
    /// service error or stores the result in Code.
    /// </summary>
    private void _client_RegisterCompleted(object sender, RegisterCompletedEventArgs e)
    {
      if (e.Error != null)
      {
        _client.Close();
        throw e.Error;
      }
      Code = e.Result;
      _client.Close();
    }

    /// <summary>
    /// With Async set, this returns before Code is filled; the completion handler sets it later.
    /// </summary>
    public void RegistrationCode(string serialNo, string productId)
    {
      if (Async)
      {
        RegisteringAsync(serialNo, productId);
        return;
      }
      Registering(serialNo, productId);
    }

    private void Registering(string serialNo, string productId)
    {
      if (_client.State == CommunicationState.Opened)
      {
        _client.Close();
      }
      // Any open channel is closed first, so each request begins with its own Open.
      _client.Open();
      try
      {
        Code = _client.Register(serialNo, productId);
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {   
        // Closes the client whether the call succeeds or throws.
        _client.Close();
      }           
    }

    private void RegisteringAsync(string serialNo, string productId)
    {
       if (_client.State == CommunicationState.Opened)
      {
        _client.Close();
      }
      _client.Open();
      _client.RegisterAsync(serialNo, productId);
    }

    #region Dispose

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      if (!_Disposed)
      {
        if (disposing)
        {
          if (_client.State == CommunicationState.Opened)
          {
            _client.Close();
          }
          // After disposal the client is gone, so members that use it must not be called.
          _client = null;
        }
        _Disposed = true;
      }
    }

    #endregion Dispose
  }
}
