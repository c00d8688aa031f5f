namespace DALMELIO.Framework
{
    public partial class ServiceManager
    {
    }
}
