// Stand-in for the Plugin.Fingerprint package, which no registry here serves. This machine has no
// fingerprint sensor: the stand-in reports one and accepts the finger, unless a test sets
// FingerprintImplementation.Authenticates (or Available, for no sensor) to false.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint.Abstractions
{
    public class AuthenticationRequestConfiguration
    {
        public AuthenticationRequestConfiguration(string title, string reason)
        {
        }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }

    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false);
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config);
    }
}

namespace Plugin.Fingerprint
{
    public class FingerprintImplementation : IFingerprint
    {
        public bool Authenticates { get; set; } = true;
        public bool Available { get; set; } = true;

        public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(Available);

        public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration config)
        {
            return Task.FromResult(new FingerprintAuthenticationResult { Authenticated = Authenticates });
        }
    }

    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new FingerprintImplementation();
    }
}
