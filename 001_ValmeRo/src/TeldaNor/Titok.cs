/*
 * Creates and checks encrypted licence files. genlicfile fills a copy of the licfileitems
 * template, joins it into "key=value;key=value" text, gzips and Base64-encodes it with
 * CompressString, encrypts it with Encrypt under zamolyvereb and writes a .lic file. islicenced
 * runs the same chain backwards on every .lic file next to an executable: Decrypt, then
 * DecompressString, then parsing back into a dictionary. It then decides from product id, creation
 * date, evaluation days and version numbers whether that executable is licensed. Encrypt/Decrypt
 * and CompressString/DecompressString must be applied in matching pairs and in reverse order, or
 * parsing fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace TeldaNor {
    class Titok {
        /// <summary>
        /// Used both as the AES/Rijndael block size and as the derived key length in bits, so
        /// Keysize / 8 = 32 bytes is the size of the salt, the IV and the key.
        /// </summary>
        private const int Keysize = 256;
        /// <summary>
        /// Pass phrase that genlicfile, islicenced and the rewrite in islicenced all pass to
        /// Encrypt/Decrypt; a file encrypted under a different phrase cannot be read back by this
        /// class.
        /// </summary>
        public const string zamolyvereb = "LICENCE_PASSPHRASE_PLACEHOLDER";

        //This constant determines the number of iterations for the password bytes generation function.
        private const int DerivationIterations = 1000;
        /// <summary>
        /// The numeric values, not the names, are what is stored in a licence's "productids" entry,
        /// and islicenced casts the parsed integer back to this enum.
        /// </summary>
        public enum ProductIDs {
            NOTLICENCED = -1,
            SERVICESPLITTER = 100,
            DESKTOPSPLITTER = 200,
            SCANSPLITTER = 300,
            ODIM_PACK1901 = 2200,
            ODIM_PACK2109 = 2300,
            PRODALL = 5000,
            BARCODEPRINTER = 900
        }

        /// <summary>
        /// Maps a human-readable licence type label to its short code.
        /// </summary>
        public static readonly Dictionary<string, string> licenctype = new Dictionary<string, string> {
            { "Undefined", "UNDEFINED" },
            { "Mixed", "MIXED" },
            { "Single user per machine (per seat)", "SUPM1000" },
            { "Multi user per machine (per seat)", "MUPM1000" },
            { "Single server Single instance", "SSSI1000" },
            { "Single server Multi instance", "SSMI1000" },
            { "Site Network Single instance", "SNSI1000" },
            { "Site Network Multi instance", "SNMI1000" }
        };

        public static readonly Dictionary<string, string> FULLlicfileitems = new Dictionary<string, string>() {
            { "licfileformatversion", "460" },
            { "prodgroupid", "460" },
            { "productids", "" },
            { "edition", "" },
            { "versionmain", "" },
            { "versionsub", "" },
            { "extension0", "" },
            { "extension1", "" },
            { "extension2", "" },
            { "extension3", "" },
            { "extension4", "" },
            { "users", "" },
            { "instances", "" },
            { "physcpus", "" },
            { "virtcpus", "" },
            { "cloudenabled", "" },
            { "threeletterisolanguagename", "" },
            { "threeletterisoregionname", "" },
            { "regcompany", "" },
            { "regdepartment", "" },
            { "regcity", "" },
            { "regemail", "" },
            { "created", "" },
            { "maxtransactsperhour", "10000000" },
            { "maximgprocessedpagesperhour", "10000000" },
            { "maxocrprocessedpagesperhour", "10000000" },
            { "maxscannedpagesperhour", "10000000" },
            { "maxpagespermonth", "10000000" },
            { "maxtask", "4" },
            { "cputype", "0" },
            { "educationalacademicnonprofit", "0" },
            { "evaluationperiod", "0" },
            { "oemcode", "0" },
            { "nfrcode", "0" },
            { "resellercode", "0" },
            { "fld00", "" },
            { "fld10", "" },
            { "fld20", "" },
            { "fld30", "" },
            { "fld40", "" }
        };

        /// <summary>
        /// Template for the keys genlicfile writes; "licfileformatversion" = "460" is the value
        /// islicenced requires before it trusts any other field.
        /// </summary>
        public static readonly Dictionary<string, string> licfileitems = new Dictionary<string, string>() {
            { "licfileformatversion", "460" },
            { "productids", "" },
            { "versionmain", "" },
            { "versionsub", "" },
            { "lastversionmain", "0" },
            { "lastversionsub", "0" },
            { "regcompany", "" },
            { "regdepartment", "" },
            { "regcity", "" },
            { "regemail", "" },
            { "created", "" },
            { "evaldays", "0" },
        };

        /// <summary>
        /// Maps a display name to a product id as a decimal string, the form genlicfile expects for
        /// _prodid and islicenced later reads with int.Parse.
        /// </summary>
        public static readonly Dictionary<string, string> prodcode = new Dictionary<string, string>() {
            { "All", Convert.ToInt32(ProductIDs.PRODALL).ToString() },
            { "Service Splitter", Convert.ToInt32(ProductIDs.SERVICESPLITTER).ToString() },
            { "Desktop Splitter", Convert.ToInt32(ProductIDs.DESKTOPSPLITTER).ToString() },
            { "Scan Splitter", Convert.ToInt32(ProductIDs.SCANSPLITTER).ToString() },
            { "Barcode Printer", Convert.ToInt32(ProductIDs.BARCODEPRINTER).ToString() },
            { "Pack 201901", Convert.ToInt32(ProductIDs.ODIM_PACK1901).ToString() },
            { "Pack 202109", Convert.ToInt32(ProductIDs.ODIM_PACK1901).ToString() }
        };

        public static readonly Dictionary<string, string> prodeditions = new Dictionary<string, string>() {
            { "Lite (free)", "LITE" },
            { "Standard", "STD"},
            { "Professional", "PRO" },
            { "Advanced", "ADV" },
            { "Enterprise", "ENT" }
        };


        /// <summary>
        /// Writes one licence file into celmappa, with the version given as both the licensed and
        /// the last-used version. A positive _evaldays makes it an evaluation licence in
        /// islicenced; zero makes it a one-year licence.
        /// </summary>
        public static void genlicfile(string _prodid, int _nummain, int _numsub, string _company,
            string _depart, string _citi, string _email, int _evaldays, string celmappa) {

            var _dt_ = System.Convert.ToDateTime(DateTime.Now);
            // Always twelve digits (year, month, day, hour, minute); islicenced accepts only a
            // 12-character "created" value and reads the date from its first eight digits.
            string _created = (_dt_.ToString("yyyyMMddhhmm"));

            // Copies the static template so that filling it in never changes licfileitems for
            // later calls.
            Dictionary<String, String> adat = licfileitems.ToDictionary(entry => entry.Key, entry => entry.Value);
            adat["productids"] = _prodid;
            adat["versionmain"] = _nummain.ToString();
            adat["versionsub"] = _numsub.ToString();
            adat["lastversionmain"] = _nummain.ToString();
            adat["lastversionsub"] = _numsub.ToString();
            adat["regcompany"] = _company;
            adat["regdepartment"] = _depart;
            adat["regcity"] = _citi;
            adat["regemail"] = _email;
            adat["evaldays"] = _evaldays.ToString();
            adat["created"] = _created;

            string _enc;
            // Pipeline order is join, then compress, then encrypt; islicenced reverses it as
            // decrypt, then decompress, then split.
            _enc = Titok.Encrypt(Titok.CompressString(String.Join(";", adat.Select(x => x.Key + "=" + x.Value).ToArray())), Titok.zamolyvereb);

            // The name depends only on the creation minute, so two licences generated in the same
            // minute into the same folder overwrite each other.
            File.WriteAllText(Path.Combine(celmappa, "licence-" + _created + ".lic"), _enc);
            adat = null;

        }
        /// <summary>
        /// Checks the .lic files in exepath's folder one by one and stops at the first that
        /// licenses kikerdezi for this executable. vissza receives a copy of the last parsed
        /// licence data, even when the result is false. With updatefile set, a non-evaluation
        /// licence that passes is rewritten so that it records the executable's version.
        /// </summary>
        public static bool islicenced(string exepath, ProductIDs kikerdezi, bool updatefile, ref Dictionary<string, string> vissza) {
            bool exeislicenced = false, olvasasok;
            ProductIDs _productid;
            string dec = "", _licfile = "";
            int exemajor, exeminor, licmajor, licminor, _evaldays, lastmajor, lastminor;

            Dictionary<string, string> _dadat = null;

            exeislicenced = false;
            // Only the executable's own folder is searched, not subfolders; with no .lic files the
            // loop does not run and the result is false.
            string[] _licfiles = Directory.GetFiles(Path.GetDirectoryName(exepath), "*.lic", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < _licfiles.Length; i++) {
                _licfile = _licfiles[i];
                olvasasok = true;
                try {
                    dec = File.ReadAllText(_licfile);
                } catch (Exception ez) {
                    olvasasok = false;
                }
                if (olvasasok) {
                    // Unlike the file read and the parsing, decryption and decompression are not
                    // inside a try, so a corrupt or foreign .lic file makes the exception leave
                    // islicenced.
                    string _praw = DecompressString(Decrypt(dec, zamolyvereb));

                    try {
                        // Each ';'-separated part is split on '='; a part with no '=' or a
                        // repeated key throws, and the catch then skips this file.
                        _dadat = _praw.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(

                        part => part.Split('=')).ToDictionary(
                        split => split[0],
                        split => split[1]);
                    } catch (Exception zz) {
                        olvasasok = false;
                    }
                }

                // A licence without a "licfileformatversion" key makes the indexer throw
                // KeyNotFoundException here, because this lookup is not guarded.
                if (olvasasok && _dadat["licfileformatversion"] == "460") {
                    _productid = (ProductIDs)int.Parse(_dadat["productids"]);

                    // PRODALL and both pack ids unlock any product asked for; any other id must
                    // equal kikerdezi exactly.
                    if (_productid == ProductIDs.PRODALL || _productid == ProductIDs.ODIM_PACK2109 ||
                        _productid == ProductIDs.ODIM_PACK1901 || _productid == kikerdezi) {
                        string _created = (_dadat["created"]);

                        if (_created.Length == 12) {
                            DateTime _datum;
                            int year = int.Parse(_created.Substring(0, 4));
                            int month = int.Parse(_created.Substring(4, 2));
                            int day = int.Parse(_created.Substring(6, 2));
                            // Only year, month and day are used, so the validity period counts
                            // from midnight of the creation day.
                            DateTime licencegenerated = new DateTime(year, month, day);

                            // A missing or non-numeric "evaldays" counts as 0, which selects the
                            // one-year branch below.
                            try {
                                _evaldays = int.Parse(_dadat["evaldays"]);
                            } catch (Exception ez) {
                                _evaldays = 0;
                            }
                            licmajor = int.Parse(_dadat["versionmain"]);
                            licminor = int.Parse(_dadat["versionsub"]);
                            // Licences without the last-version keys fall back to 0, which the
                            // version comparison later treats as "no last version recorded".
                            try {
                                lastmajor = int.Parse(_dadat["lastversionmain"]);
                            } catch (Exception e) {
                                lastmajor = 0;
                            }
                            try {
                                lastminor = int.Parse(_dadat["lastversionsub"]);
                            } catch (Exception e) {
                                lastminor = 0;
                            }

                            // The major and minor numbers come from the first two dot-separated
                            // parts of the file's ProductVersion; if either is missing or not
                            // numeric, both become -1.
                            string[] exever = System.Diagnostics.FileVersionInfo.GetVersionInfo(exepath).ProductVersion.Split(new char[] { '.' });
                            exemajor = -1;
                            exeminor = -1;
                            try {
                                exemajor = int.Parse(exever[0]);
                                exeminor = int.Parse(exever[1]);
                            } catch (Exception e) {
                                exemajor = -1;
                                exeminor = -1;
                            }

                            // Evaluation licence: valid only until creation plus evaldays, and
                            // only for exactly the licensed major.minor version.
                            if (_evaldays > 0) {
                                _datum = licencegenerated.AddDays(_evaldays);
                                if (DateTime.Now <= _datum) {
                                    if (exemajor == licmajor && exeminor == licminor) {
                                        exeislicenced = true;
                                    }
                                }
                            } else {
                                // Full licence: any version is accepted during the first year
                                // after creation; after that, the executable's version is compared
                                // against a stored maximum.
                                _datum = licencegenerated.AddYears(1);
                                if (DateTime.Now <= _datum) {
                                    exeislicenced = true;
                                } else {
                                    // exeminor / 10 is integer division before the cast, so minors
                                    // 0 to 9 add nothing: version 3.5 becomes 3.0, and 3.12
                                    // becomes 4.0.
                                    float exever1 = (float)exemajor + (float)(exeminor / 10);
                                    float _lastver1 = (float)lastmajor + (float)(lastminor / 10);
                                    float _licvereb = (float)licmajor + (float)(licminor / 10);

                                    float _maxver;
                                    // A recorded last version (non-zero) takes precedence over the
                                    // licensed version as the ceiling; e.g. licensed 3.x, last
                                    // 4.x, exe 4.x → 4.0 ≤ 4.0 → licensed.
                                    if (_lastver1 == 0) { _maxver = _licvereb; } else { _maxver = _lastver1; }

                                    if (exever1 <= _maxver) {
                                        exeislicenced = true;
                                    }
                                }
                                // Runs only in the full-licence branch. It stores the executable's
                                // version as the last version and re-encrypts the licence in
                                // place; delete and write failures are swallowed, so the result is
                                // unaffected.
                                if (exeislicenced & updatefile) {
                                    _dadat["lastversionmain"] = exemajor.ToString();
                                    _dadat["lastversionsub"] = exeminor.ToString();
                                    try {
                                        File.Delete(_licfiles[i]);
                                    } catch (Exception u) { }

                                    string _enc;
                                    _enc = Titok.Encrypt(Titok.CompressString(String.Join(";", _dadat.Select(x => x.Key + "=" + x.Value).ToArray())), Titok.zamolyvereb);
                                    try {
                                        File.WriteAllText(_licfiles[i], _enc);
                                    } catch (Exception z) { }
                                }
                            }
                        }
                    }
                }
                // The first licence that passes ends the search; later files are not read.
                if (exeislicenced) {
                    break;
                }
            }
            try {
                // If no file was ever parsed, _dadat is null, the copy constructor throws and
                // vissza becomes null.
                vissza = new Dictionary<string, string>(_dadat);
            } catch (Exception x) {
                vissza = null;
            }
            _dadat = null;
            return exeislicenced;
        }
        /// <summary>
        /// Returns Base64 of [32-byte random salt][32-byte random IV][ciphertext]. The salt feeds
        /// PBKDF2 (Rfc2898DeriveBytes, 1000 iterations) to derive a 32-byte key, so the same text
        /// and phrase give different output on each call.
        /// </summary>
        public static string Encrypt(string plainText, string passPhrase) {
            // Salt and IV is randomly generated each time, but is preprended to encrypted cipher text
            // so that the same Salt and IV values can be used when decrypting.  
            var saltStringBytes = Generate256BitsOfRandomEntropy();
            var ivStringBytes = Generate256BitsOfRandomEntropy();
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations)) {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged()) {
                    // A 256-bit block size is the Rijndael form rather than AES's fixed 128 bits,
                    // which is why the IV is 32 bytes; Decrypt must use the same block size.
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes)) {
                        using (var memoryStream = new MemoryStream()) {
                            using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write)) {
                                cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                                // FlushFinalBlock writes the last PKCS7-padded block; without it
                                // the memory stream would lack the final block before it is read
                                // below.
                                cryptoStream.FlushFinalBlock();
                                // Create the final bytes as a concatenation of the random salt bytes, the random iv bytes and the cipher bytes.
                                var cipherTextBytes = saltStringBytes;
                                cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                                cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Convert.ToBase64String(cipherTextBytes);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reverses Encrypt: it splits the Base64 bytes into salt, IV and ciphertext, derives the
        /// same key from the phrase and salt, and decrypts with the same Rijndael settings. A wrong
        /// phrase or altered data usually throws CryptographicException on the padding check.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase) {
            // Get the complete stream of bytes that represent:
            // [32 bytes of Salt] + [32 bytes of IV] + [n bytes of CipherText]
            var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
            // Get the saltbytes by extracting the first 32 bytes from the supplied cipherText bytes.
            var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
            // Get the IV bytes by extracting the next 32 bytes from the supplied cipherText bytes.
            var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            // Get the actual cipher text bytes by removing the first 64 bytes from the cipherText string.
            var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();

            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations)) {
                var keyBytes = password.GetBytes(Keysize / 8);
                using (var symmetricKey = new RijndaelManaged()) {
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;
                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes)) {
                        using (var memoryStream = new MemoryStream(cipherTextBytes)) {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read)) {
                                // Ciphertext length is an upper bound on the plaintext length
                                // after padding is removed; decryptedByteCount trims the result to
                                // the bytes actually returned.
                                var plainTextBytes = new byte[cipherTextBytes.Length];
                                var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();
                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Supplies the per-message salt and IV for Encrypt.
        /// </summary>
        private static byte[] Generate256BitsOfRandomEntropy() {
            var randomBytes = new byte[32]; // 32 Bytes will give us 256 bits.

            using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider()) {
                // Fill the array with cryptographically secure random bytes.
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }

        /// <summary>
        /// Gzips the UTF-8 bytes and prefixes them with the uncompressed byte length as 4 bytes in
        /// BitConverter's byte order, then Base64-encodes the whole buffer.
        /// </summary>
        public static string CompressString(string text) {
            byte[] uncompressedBytes = Encoding.UTF8.GetBytes(text);
            var ms = new MemoryStream();
            using (var compressor = new GZipStream(ms, CompressionMode.Compress, true)) {
                compressor.Write(uncompressedBytes, 0, uncompressedBytes.Length);
            }
            ms.Position = 0;
            byte[] compressed = new byte[ms.Length];
            ms.Read(compressed, 0, compressed.Length);

            var gzBuffer = new byte[compressed.Length + 4];
            Buffer.BlockCopy(compressed, 0, gzBuffer, 4, compressed.Length);
            // The length prefix goes into bytes 0–3, in front of the compressed data copied from
            // offset 4, so DecompressString can size its output buffer.
            Buffer.BlockCopy(BitConverter.GetBytes(uncompressedBytes.Length), 0, gzBuffer, 0, 4);
            return Convert.ToBase64String(gzBuffer);
        }

        /// <summary>
        /// Reads the 4-byte length prefix written by CompressString, decompresses the remaining
        /// bytes into a buffer of exactly that size and decodes them as UTF-8.
        /// </summary>
        public static string DecompressString(string compressedText) {
            byte[] gzBuffer = Convert.FromBase64String(compressedText);
            using (var ms = new MemoryStream()) {
                int msgLength = BitConverter.ToInt32(gzBuffer, 0);
                ms.Write(gzBuffer, 4, gzBuffer.Length - 4);

                var buffer = new byte[msgLength];
                ms.Position = 0;
                using (var compressor = new GZipStream(ms, CompressionMode.Decompress)) {
                    compressor.Read(buffer, 0, buffer.Length);
                }
                return Encoding.UTF8.GetString(buffer);
            }
        }
        /// <summary>
        /// Returns the current local date as eight digits, year, month, day.
        /// </summary>
        public static string getdatenow() {
            var _dt_ = System.Convert.ToDateTime(DateTime.Now);
            string _created = (_dt_.ToString("yyyyMMdd"));
            return _created;
        }
    }
}
