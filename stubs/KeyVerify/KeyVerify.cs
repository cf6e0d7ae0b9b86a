// Stand-in for the KeyVerify licence-key package (namespaces KeyVerify and KeyCommon), used by
// FenneMex's DataService.ValidateLicense. The real checker is not served by any registry; this one
// refuses every key, so no key makes a licence valid.
namespace KeyCommon
{
    /// <summary>One byte set of the public key: the key byte's position and its three seeds.</summary>
    public sealed class KeyByteSet(int keyByteNo, byte keyByteA, byte keyByteB, byte keyByteC)
    {
        public int KeyByteNo { get; } = keyByteNo;
        public byte KeyByteA { get; } = keyByteA;
        public byte KeyByteB { get; } = keyByteB;
        public byte KeyByteC { get; } = keyByteC;
    }
}

namespace KeyVerify
{
    using KeyCommon;

    public enum LicenseKeyResult
    {
        KeyInvalid,
        KeyBlackListed,
        KeyPhony,
        LicenseKeyOK
    }

    /// <summary>Checks licence keys. The stand-in accepts none.</summary>
    public sealed class KeyCheck
    {
        public bool CheckKeyChecksum(string key, int totalKeyByteSets) => false;

        public LicenseKeyResult CheckKey(string key, KeyByteSet[] keyByteSetsToCheck, int totalKeyByteSets, string[] blackListedSeeds) =>
            LicenseKeyResult.KeyInvalid;
    }
}
