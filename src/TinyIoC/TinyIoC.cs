/*
 * Option enums for the container. They set how it handles a failed named resolution, a duplicate
 * registration and a request for an unregistered type.
 */
namespace TinyIoC
{
    public enum NamedResolutionFailureActions
    {
        AttemptUnnamedResolution,
        Fail
    }

    public enum DuplicateImplementationActions
    {
        RegisterSingle,
        RegisterMultiple,
        Fail
    }

    public enum UnregisteredResolutionActions
    {
        AttemptResolve,
        Fail,
        GenericsOnly
    }
}
