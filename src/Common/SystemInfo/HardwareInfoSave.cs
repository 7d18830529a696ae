/*
 * Builds a machine fingerprint from WMI hardware data and uses it to check a license file. Each
 * section subclass queries WMI once in its constructor, stores each selected property as a
 * key/value entry, and hashes the sorted values of its chosen keys. LicenseFingerprint hashes the
 * three section digests again into one machine id. LicenseValidator decrypts the license with
 * RsaCrypto, compares its machine id with that fingerprint and caches both for a fixed number of
 * calls. RsaCrypto encrypts reports with the embedded public key and, through RsaDecryptor,
 * reverses data that was processed with the matching private key.
 */
using System.Numerics;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Management.Infrastructure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Yunzhi.Common;
using Yunzhi.Security;
using Zalvevan.AiSports.Common.Things;

namespace PostureRules;

/// <summary>
///     基底硬件信息生成
/// </summary>
internal class DigestSection
{
    /// <summary>
    /// Keys given here decide which entries feed Digest; entries are added later by subclasses, and
    /// a section built with no keys has an empty key list, so Digest throws.
    /// </summary>
    public DigestSection(params string[] digestKeys)
    {
        DigestKeys = [];
        Entries = [];
        DigestKeys.AddRange(digestKeys);
    }

    /// <summary>
    ///     计算摘要需要的键
    /// </summary>
    public List<string> DigestKeys { get; private set; }

    /// <summary>
    ///     计算摘要需要对应的值
    /// </summary>
    public List<DigestEntry> Entries { get; private set; }

    /// <summary>
    ///     获取计算摘要
    /// </summary>
    public string Digest => ComputeDigest();

    private string ComputeDigest()
    {
        // A section must name at least one key; Entries may still be empty, in which case the hash
        // is taken over an empty message.
        if (DigestKeys == null || !DigestKeys.Any()) throw new NullReferenceException("摘要键赋值失败");

        // Only values whose key is listed in DigestKeys are hashed; other entries are kept for
        // printing and JSON only. With several devices the same key appears once per device, so
        // each device's value is included.
        var digestMessages = new List<string>();
        foreach (var d in Entries) // 如果忘了赋值该函数不会报错
            if (DigestKeys.Contains(d.Key))
                digestMessages.Add(d.Value);

        // Sorting with the default string comparer makes the digest independent of the order WMI
        // returns devices in; for values "b" and "a" the message becomes " a b", with a space
        // before each value.
        digestMessages.Sort();
        var digestMessage = string.Empty;
        foreach (var d in digestMessages)
        {
            digestMessage += " ";
            digestMessage += d;
        }

        // Digest is recomputed on every access, so it reflects entries added after construction.
        return EncryptSaber.Hash(digestMessage, "SHA256");
    }

    /// <summary>
    ///     格式化输出
    /// </summary>
    public virtual void Print()
    {
        var messages = Entries;
        // Entries is assigned in the constructor, so in practice only the empty case reaches this
        // message.
        if (messages == null || !messages.Any())
        {
            Console.WriteLine("尚未获取数据");
            return;
        }

        // Keys are left-aligned in a 20-character column, followed by the value.
        foreach (var i in Entries) Console.WriteLine("    {0,-20} {1}", i.Key, i.Value);

        Console.WriteLine("    {0,-20} {1}", "Digest", ComputeDigest());
    }

    public virtual JObject ToJson()
    {
        var values = new JArray();
        foreach (var info in Entries)
        {
            var obj = new JObject();
            obj.Add("key", info.Key);
            obj.Add("value", info.Value);
            values.Add(obj);
        }

        // The JSON keeps entries in collection order and includes every key, while the digest uses
        // only the sorted, key-filtered values.
        return new JObject
        {
            { "message", values },
            { "digest", Digest }
        };
    }
}

/// <summary>
///     硬件信息实例
/// </summary>
internal struct DigestEntry
{
    /// <summary>
    ///     标签
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    ///     对应的值
    /// </summary>
    public string Value { get; set; }
}

/// <summary>
///     存储设备信息收集
/// </summary>
internal class StorageSection : DigestSection
{
    /// <summary>
    /// The two digest keys come from the same calls used for the second and fourth properties read
    /// in Save, so those values feed the digest. Construction runs the WMI query at once.
    /// </summary>
    public StorageSection() : base(Messages.zd(), Messages.ze())
    {
        Save();
    }

    private void Save()
    {
        // CimSession.Create(null) opens a session on the local machine; the using declaration
        // disposes it when Save returns.
        using var session = CimSession.Create(null);
        foreach (var device in session.QueryInstances(@"root\cimv2", "WQL", Messages.zf()))
        {
            var pnpDeviceId = device.CimInstanceProperties["PNPDeviceID"].Value?.ToString().Trim();
            // Devices with no PNP device id, or one not starting with the Messages.zh() prefix,
            // are skipped and add no entries.
            if (string.IsNullOrWhiteSpace(pnpDeviceId) || !pnpDeviceId.StartsWith(Messages.zh())) continue;
            var key = "Name";
            var properties = device.CimInstanceProperties[key];
            var val = string.Empty;
            // A missing property value is stored as an empty string rather than skipped, so each
            // kept device adds exactly four entries.
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            var info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            key = Messages.zd();
            properties = device.CimInstanceProperties[key];
            val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            key = "PNPDeviceID";
            properties = device.CimInstanceProperties[key];
            val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            key = Messages.ze();
            properties = device.CimInstanceProperties[key];
            val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            device.Dispose();
        }
    }

    public override void Print()
    {
        Console.WriteLine(Messages.zj());
        Console.WriteLine(Messages.zk());
        Console.WriteLine(Messages.zj());
        base.Print();
    }
}

/// <summary>
///     物理网卡信息收集
/// </summary>
internal class NetworkSection : DigestSection
{
    /// <summary>
    /// Only MAC addresses feed the network digest; the other three entries per adapter are stored
    /// for reporting.
    /// </summary>
    public NetworkSection() : base("MACAddress")
    {
        Save();
    }

    private void Save()
    {
        using var session = CimSession.Create(null);
        foreach (var face in session.QueryInstances(@"root\cimv2", "WQL",
                     "select * from Win32_NetworkAdapter"))
        {
            var pnpDeviceId = face.CimInstanceProperties["PNPDeviceID"].Value?.ToString().Trim();
            // Only adapters whose PNP id starts with PCI\VEN are kept, which limits the list to
            // PCI-enumerated hardware.
            if (string.IsNullOrWhiteSpace(pnpDeviceId) || !pnpDeviceId.StartsWith("PCI\\VEN")) continue;
            var adapterType = face.CimInstanceProperties[Messages.zo()].Value;
            // The adapter type read through Messages.zo() must be present and convert to 0,
            // otherwise the adapter is skipped; the AdapterType entry stored below is read
            // separately by its literal name.
            if (adapterType == null || Convert.ToUInt16(adapterType) != 0) continue;
            var key = "Name";
            var properties = face.CimInstanceProperties[key];
            var val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            var info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            key = "PNPDeviceID";
            properties = face.CimInstanceProperties[key];
            val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            key = "MACAddress";
            properties = face.CimInstanceProperties[key];
            val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            key = "AdapterType";
            properties = face.CimInstanceProperties[key];
            val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            face.Dispose();
        }
    }

    public override void Print()
    {
        Console.WriteLine("-------------------------------------------------------");
        Console.WriteLine("物理网卡信息");
        Console.WriteLine("-------------------------------------------------------");
        base.Print();
    }
}

/// <summary>
///     处理器信息收集
/// </summary>
internal class ProcessorSection : DigestSection
{
    /// <summary>
    /// Digest covers UniqueId and Manufacturer of every processor instance; no filter is applied,
    /// so each processor adds two entries.
    /// </summary>
    public ProcessorSection() : base("UniqueId", "Manufacturer")
    {
        Save();
    }

    private void Save()
    {
        using var session = CimSession.Create(null);
        foreach (var processor in session.QueryInstances(@"root\cimv2", "WQL", "select * from CIM_Processor"))
        {
            var key = "UniqueId";
            var properties = processor.CimInstanceProperties[key];
            var val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            var info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            key = "Manufacturer";
            properties = processor.CimInstanceProperties[key];
            val = string.Empty;
            if (properties.Value != null) val = properties.Value.ToString()!.Trim();
            info = new DigestEntry
            {
                Key = key,
                Value = val
            };
            Entries.Add(info);
            processor.Dispose();
        }
    }

    public override void Print()
    {
        Console.WriteLine("-------------------------------------------------------");
        Console.WriteLine("处理器信息");
        Console.WriteLine("-------------------------------------------------------");
        base.Print();
    }
}

/// <summary>
///     许可证异常
/// </summary>
internal partial class LicenseException : Exception
{
    public int ErrorCode { get; private set; }
}

/// <summary>
///     许可证检查
/// </summary>
internal class LicenseValidator
{
    /// <summary>
    /// The license file is looked up in the application's base directory.
    /// </summary>
    private const string LicenseName = "yz_ai_sport.lic";

    private static LicenseInfo _license;

    /// <summary>
    /// Counts Validate calls left before the license is re-read and the fingerprint recomputed.
    /// Starting at 548 with no cached license, call 1 loads and leaves 547, calls 2 to 548 bring it
    /// to 0, so call 549 reloads.
    /// </summary>
    private static int _remainingChecks = 548;

    /// <summary>
    /// Cached fingerprint of this machine, refreshed together with _license.
    /// </summary>
    private static string _machineId = string.Empty;

    /// <summary>
    ///     检查许可证文件
    /// </summary>
    /// <returns></returns>
    public static bool Validate()
    {
        var file = Path.Combine(AppContext.BaseDirectory, LicenseName);
        try
        {
            // The file's existence is checked on every call, even while a cached license is in
            // use.
            if (!File.Exists(file)) throw new LicenseException("许可证授权失败(不存在)", 10, null);

            // Reloading decrypts the whole file and builds a new LicenseFingerprint, which runs
            // three WMI queries, so this branch is the costly path.
            if (_remainingChecks <= 0 || _license == null)
            {
                _license = JsonConvert.DeserializeObject<LicenseInfo>(
                    RsaCrypto.Decrypt(File.ReadAllText(file, Encoding.UTF8).Trim()));
                _remainingChecks = 548;
                var fingerprint = new LicenseFingerprint();
                _machineId = fingerprint.Fingerprint;
            }

            // The counter drops on every call, including the one that just reloaded.
            _remainingChecks--;
            // Any hardware change that alters a section digest changes the machine id and fails
            // here with code 11.
            if (_machineId != _license.MachineId)
                throw new LicenseException("许可证授权失败(机器码不符合)", 11, null);

            // Only trial licenses expire: the check fails with code 100 once more than 604800
            // Saber.Timestamp units have passed since GrantTimestamp; other license types skip
            // this test.
            if (_license.Type == LicenseType.Trial && Saber.Timestamp() - _license.GrantTimestamp > 604800L)
                throw new LicenseException("许可证授权失败(授权过期)", 100, null);

            // The method either returns true or throws; it never returns false.
            return true;
        }
        catch (LicenseException)
        {
            // LicenseException is rethrown unchanged so its code survives; every other failure,
            // such as a decryption or JSON error, is wrapped below with code -1000 and the
            // original as inner exception.
            throw;
        }
        catch (Exception ex)
        {
            throw new LicenseException(Messages.to(), -1000, ex);
        }
    }
}

/// <summary>
///     版本有效机器检查
/// </summary>
internal class LicenseFingerprint
{
    /// <summary>
    /// Constructing the fingerprint runs all three WMI collections immediately; the gathered
    /// entries then stay fixed for this instance.
    /// </summary>
    public LicenseFingerprint()
    {
        ProcessorSection = new ProcessorSection();
        NetworkSection = new NetworkSection();
        StorageSection = new StorageSection();
    }

    /// <summary>
    ///     处理器信息
    /// </summary>
    public ProcessorSection ProcessorSection { get; private set; }

    /// <summary>
    ///     物理网卡信息
    /// </summary>
    public NetworkSection NetworkSection { get; private set; }

    /// <summary>
    ///     硬盘信息
    /// </summary>
    public StorageSection StorageSection { get; private set; }

    /// <summary>
    ///     计算机器码
    /// </summary>
    /// <returns></returns>
    public string Fingerprint => CalcFingerprint();

    /// <summary>
    ///     计算机器码
    /// </summary>
    /// <returns></returns>
    private string CalcFingerprint()
    {
        // The three section digests are sorted and space-joined the same way as values inside a
        // section, then hashed again, so the result does not depend on section order.
        var condition = new List<string>
        {
            ProcessorSection.Digest,
            NetworkSection.Digest,
            StorageSection.Digest
        };
        condition.Sort();
        var condition2 = string.Empty;
        foreach (var cond in condition)
        {
            condition2 += " ";
            condition2 += cond;
        }

        return EncryptSaber.Hash(condition2, "SHA256");
    }

    public void PrintReport()
    {
        ProcessorSection.Print();
        Console.WriteLine();
        NetworkSection.Print();
        Console.WriteLine();
        StorageSection.Print();
        Console.WriteLine();
        Console.WriteLine("-------------------------------------------------------");
        Console.WriteLine("硬件指纹");
        Console.WriteLine("-------------------------------------------------------");
        Console.WriteLine("    {0,-20} {1}", "Digest", Fingerprint);
    }

    /// <summary>
    ///     在线升级时的机器码
    /// </summary>
    /// <returns></returns>
    public JObject BuildReport()
    {
        // The report carries the entries of all three sections, the combined digest, and the
        // executing assembly's name and version; the storage section is stored under the
        // interfaceVirtual key.
        var assembly = Assembly.GetExecutingAssembly();
        return new JObject
        {
            { "version", 1 },
            { "processor", ProcessorSection.ToJson() },
            { "interface", NetworkSection.ToJson() },
            { "interfaceVirtual", StorageSection.ToJson() },
            { "digest", Fingerprint },
            { "assemblyDigested", assembly.GetName().Name },
            { "assemblyVersion", assembly.GetVersion() },
            { "timestamp", Saber.Timestamp() }
        };
    }

    public string ReportJson()
    {
        // The report is serialized compactly and encrypted with the embedded public key, so only a
        // holder of the private key can read it.
        return RsaCrypto.Encrypt(BuildReport().ToString(Newtonsoft.Json.Formatting.None));
    }
}

/// <summary>
///     RSA 公钥加解密
/// </summary>
internal class RsaCrypto
{
    /// <summary>
    /// Public key in PEM form, imported afresh on each Encrypt and Decrypt call.
    /// </summary>
    private static string _publicKey = Messages.tu();

    /// <summary>
    /// Returns the largest plaintext block in bytes for the padding: for a 2048-bit key, PKCS#1
    /// gives 256 - 11 = 245 and OAEP-SHA256 gives 256 - 2*32 - 2 = 190.
    /// </summary>
    private static int GetKeyLength(RSA csp, RSAEncryptionPadding padding)
    {
        if (padding == RSAEncryptionPadding.Pkcs1)
            return csp.KeySize / 8 - 11;

        if (padding.Mode == RSAEncryptionPaddingMode.Oaep)
        {
            int hashLength;
            if (padding == RSAEncryptionPadding.OaepSHA1)
                hashLength = 20;
            else if (padding == RSAEncryptionPadding.OaepSHA256)
                hashLength = 32;
            else if (padding == RSAEncryptionPadding.OaepSHA384)
                hashLength = 48;
            else if (padding == RSAEncryptionPadding.OaepSHA512)
                hashLength = 64;
            else
                throw new NotSupportedException("Unknown padding");

            return csp.KeySize / 8 - 2 * hashLength - 2;
        }

        throw new NotSupportedException("Padding mode not supported");
    }

    /// <summary>
    ///     公钥加密
    /// </summary>
    internal static string Encrypt(byte[] content)
    {
        // Empty input is rejected, so blockCount is at least 1.
        if (content == null || content.Length == 0) throw new ArgumentNullException(nameof(content));

        using var csp = RSA.Create();
        csp.ImportFromPem(_publicKey);

        var padding = RSAEncryptionPadding.OaepSHA256;

        var keySize = GetKeyLength(csp, padding);
        // For 400 bytes with a 190-byte block limit this gives 3 blocks holding 190, 190 and 20
        // bytes.
        var blockCount = (int)Math.Ceiling(content.Length / 1.0f / keySize);
        var inputOffset = 0;
        // Each encrypted block gets a 512-byte slot and is written at offset 512 * blockIndex; an
        // RSA ciphertext is as long as the key in bytes, so a 4096-bit key fills each slot
        // exactly.
        var encryptData = new byte[512 * blockCount];
        for (var blockIndex = 0; blockIndex < blockCount; blockIndex++)
        {
            // The last block takes whatever bytes remain.
            var encryptLen = Math.Min(keySize, content.Length - inputOffset);
            var block = new byte[encryptLen];
            Buffer.BlockCopy(content, inputOffset, block, 0, encryptLen);
            block = csp.Encrypt(block, RSAEncryptionPadding.OaepSHA256);
            block.CopyTo(encryptData, 512 * blockIndex);
            inputOffset += encryptLen;
        }

        return Convert.ToBase64String(encryptData);
    }

    /// <summary>
    ///     公钥加密
    /// </summary>
    /// <param name="data">明文数据</param>
    internal static string Encrypt(string data)
    {
        if (string.IsNullOrWhiteSpace(data)) throw new ArgumentNullException(nameof(data));

        return Encrypt(Encoding.UTF8.GetBytes(data));
    }

    internal static string Decrypt(string content)
    {
        //参数为null的情况
        if (string.IsNullOrWhiteSpace(content)) throw new ArgumentNullException(nameof(content));

        using var csp = RSA.Create();
        csp.ImportFromPem(_publicKey);
        // Only the public modulus and exponent are exported; RsaDecryptor applies them directly,
        // so this reverses data produced with the matching private key.
        var param = csp.ExportParameters(false);
        var cipher = Convert.FromBase64String(content);
        //创建RsaDecryptor实例，封装公钥中Modulus和Exponent
        var peerKey = new RsaDecryptor(param);
        var rsaData = peerKey.Decrypt(cipher);

        // The recovered bytes are read as UTF-8, the same encoding Encrypt(string) uses.
        return Encoding.UTF8.GetString(rsaData);
    }
}

/// <summary>
/// Applies the raw public-key operation block by block and strips its own padding layout, without
/// calling the platform RSA decrypt.
/// </summary>
internal class RsaDecryptor
{
    private readonly BigInteger m;
    private readonly BigInteger e;
    private readonly int keyLen;

    internal RsaDecryptor(RSAParameters param)
    {
        // Both byte arrays are read as unsigned big-endian numbers, the layout RSAParameters uses.
        m = new BigInteger(param.Modulus, true, true);
        e = new BigInteger(param.Exponent, true, true);
        // Block size in bytes equals the modulus length, e.g. 256 for a 2048-bit key.
        keyLen = param.Modulus.Length;
    }

    private byte[] RemovePKCSPadding(byte[] cleanTextWithPadding)
    {
        // ToByteArray drops leading zero bytes, and a valid block must then start with bytes 10
        // and 13.
        if (cleanTextWithPadding[0] != 10 || cleanTextWithPadding[1] != 13)
            throw new CryptographicException(Messages.tv());

        var position = -1;
        //别忘了在加密的时候因运算需要在明文前添加了10 13
        for (var i = 2; i < cleanTextWithPadding.Length; i++)
            if (cleanTextWithPadding[i] == 0)
            {
                position = i;
                break;
            }

        // The first zero byte after those two marks the end of padding and must sit at index 10 or
        // later, so at least eight non-zero padding bytes precede it. For [10,13,p2..p9,0,'a','b']
        // position is 10 and the payload is the last two bytes.
        if (position == -1 || position < 10)
            throw new CryptographicException(Messages.tv());

        var length = cleanTextWithPadding.Length - position - 1;
        var cleanText = new byte[length];
        Buffer.BlockCopy(cleanTextWithPadding, position + 1, cleanText, 0, length);
        return cleanText;
    }

    /// <summary>
    ///     BigInteger只接收正整数，当密文的第一个字节为0时就会产生负整数，为确保密文的长度与JAVA加密出的等长，只有将第
    ///     一个字节去掉
    /// </summary>
    private BigInteger CreateBigInteger(byte[] cipherChunk)
    {
        // Finds the index of the last leading zero: [0,0,5,7] gives padding 1, which becomes 2
        // after the increment, leaving [5,7]; an all-zero chunk yields an empty array and so the
        // value zero.
        var padding = -1;
        for (var i = 0; i < cipherChunk.Length; i++)
        {
            if (cipherChunk[i] != 0)
                break;

            padding = i;
        }

        if (padding == -1)
            return new BigInteger(cipherChunk, true, true);

        padding++;
        var tmpString = new byte[cipherChunk.Length - padding];
        Buffer.BlockCopy(cipherChunk, padding, tmpString, 0, tmpString.Length);
        return new BigInteger(tmpString, true, true);
    }

    public byte[] Decrypt(byte[] cipherData)
    {
        // Cipher length must be a whole number of modulus-sized blocks, e.g. 512 bytes for a
        // 2048-bit key means two blocks.
        if (cipherData.Length % keyLen > 0)
            throw new CryptographicException("密文体长度除模数不为0（BAD LEN）");
        // Each block's plaintext is shorter than the block, so a buffer the size of the cipher
        // always holds the output, which is trimmed at the end.
        var end = new byte[cipherData.Length];
        var tmpOffset = 0;
        var outOffset = 0;
        do
        {
            var inputChunk = new byte[keyLen];
            Buffer.BlockCopy(cipherData, tmpOffset, inputChunk, 0, keyLen);
            var bi = CreateBigInteger(inputChunk);
            // A value at or above the modulus cannot result from a modular operation, so the block
            // is rejected.
            if (bi >= m) throw new CryptographicException("密文值大于模数(SIGNTO GREAT)");

            // Raising to the public exponent modulo m undoes the private-key operation; the result
            // is turned back into unsigned big-endian bytes before unpadding.
            var exp = BigInteger.ModPow(bi, e, m);
            var outList = exp.ToByteArray(true, true);
            outList = RemovePKCSPadding(outList);
            Buffer.BlockCopy(outList, 0, end, outOffset, outList.Length);
            tmpOffset += keyLen;
            outOffset += outList.Length;
        } while (tmpOffset < cipherData.Length);

        var enddata = new byte[outOffset];
        Buffer.BlockCopy(end, 0, enddata, 0, outOffset);
        return enddata;
    }
}
