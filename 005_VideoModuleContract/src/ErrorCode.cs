/*
 * Failure kinds that an ErrorCodeException can carry.
 */
namespace VideoModuleContract
{
    public enum ErrorCode
    {
        General,
        DuplicateOutputUnsupported,
        MicrophoneAccessDenied,
        SourceNotFound,
        VideoAdapterError,
    }
}
