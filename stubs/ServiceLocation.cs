// Stand-in for Microsoft.Practices.ServiceLocation 1.x (not served here): hands on to
// CommonServiceLocator 2.0.5.
namespace Microsoft.Practices.ServiceLocation
{
    public static class ServiceLocator
    {
        public static global::CommonServiceLocator.IServiceLocator Current => global::CommonServiceLocator.ServiceLocator.Current;

        public static void SetLocatorProvider(global::CommonServiceLocator.ServiceLocatorProvider newProvider)
        {
            global::CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider);
        }
    }
}
