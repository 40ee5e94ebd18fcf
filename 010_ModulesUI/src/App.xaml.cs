using System;
using System.Windows;
using Components.UI.SurfaceCommManager;
using Components.UI.VideoControls.AppDesktop;
using Framework.UI;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;

namespace Modules.UI
{
    /// <summary>
    /// The main program: finds the product, takes its licence lease and registration, checks the video
    /// drivers, starts the control surfaces, then shows the live window, which the engine configures
    /// through the window's command server.
    /// </summary>
    public partial class App : Application
    {
        private SurfaceConfigurationManager m_Surfaces;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The product's config also names the live window's launcher file (TCHDLive._launcherConfiguration).
            ProductConfig product = ProductConfigRetriever.GetProductConfig(ProductIDManager.GetProductName());
            ProductCategory category;
            Enum.TryParse(Access.Setting("/product/category"), out category);
            if (product == null || (product.SelrotoLicensing && !new VizLicCntlr(product.Name).Lease(false))
                || !IsRegistered(new RegistrationDialogModel(category, product.ShowWatermarkWhenUnregistered))
                || !new VideoDriverCheck().CheckDrivers())
            {
                Shutdown();
                return;
            }

            m_Surfaces = new SurfaceConfigurationManager { RegistryPath = @"SOFTWARE\ZennoNia\Surfaces" };
            m_Surfaces.RefreshSurfaceList();
            if (m_Surfaces.RemoteSurfAddr.HasValue)
                m_Surfaces.InitiateRemoteSurfaceConnection(connected => Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(connected ? "surface_connected" : "surface_disconnected", m_Surfaces.RemoteSurfIPAddr));
            if (WorkspaceManager.ShowAppDesktop)
                ProcessOrchestrator.Init();

            var window = new TCHDLive();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.Show();
        }

        /// <summary>An unregistered machine gets the registration dialog; only its accepting it lets the start go on.</summary>
        private static bool IsRegistered(RegistrationDialogModel registration)
        {
            return registration.RegistrationObject.IsRegistered() || DialogModel.OpenDialog(registration, null).DialogResult == true;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            m_Surfaces?.ClosingDown();
            base.OnExit(e);
        }
    }
}
