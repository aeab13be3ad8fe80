/*
 * Describes one configured service: its name, how to build it and how it runs.
 */
namespace Albeno.Commons.ServiceContainer
{
    public interface IServiceInfo
    {
        string Name { get; }
        string Type { get; set; }
        string FactoryType { get; set; }
        ExecutionType Execution { get; }
        int Period { get; set; }
    }
}
