using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

// Burn's managed host (mbahost, configured by BootstrapperCore.config) creates the class named here.
[assembly: BootstrapperApplication(typeof(DALMELIO.WixBA.WixBA))]
