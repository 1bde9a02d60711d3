/*
 * Three exception types with fixed messages that wrap an inner cause: no server response, an
 * unexpected server response, and an exceeded cloud storage quota, where the inner exception may
 * be omitted.
 */
namespace Dalvator;

public class NetworkException : Exception {
	public NetworkException(Exception inner) : base("No response was received from server.", inner) { }
}

public class ServerResponseException : Exception {
	public ServerResponseException(Exception inner) : base("Received unexpected response from server.", inner) { }
}

public class CloudStorageQuotaExceededException : Exception {
	public CloudStorageQuotaExceededException(Exception? inner = null) : base("Cloud storage quota exceeded.", inner) { }
}
