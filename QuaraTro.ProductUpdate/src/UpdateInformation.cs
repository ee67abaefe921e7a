/*
 * Describes one downloadable update (product name, version, file name, timestamp and the SHA-256
 * of the file) and converts it to and from a text specification of quoted key/value pairs. The
 * public constructor hashes the update file on disk. ToUpdateInfoString writes the fields as
 * HTML-encoded text and Base64 bytes, plus an extra integrity hash computed over all of them.
 * GenerateFromUpdateInfoString parses such text into a fresh instance through the private setters,
 * recomputes that integrity hash and throws when it differs. The VerifyUpdateFile overloads then
 * compare a downloaded file, stream or buffer against the stored checksum.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace QuaraTro.ProductUpdate
{
    public class UpdateInformation
    {
        private int mUpdateInfoVersion;

        // Builds an object to receive the fields of a specification string.
        private UpdateInformation()
        {
            // These defaults let CalculateIntegrityHash run even when the parsed text omits a
            // field, since every field then still has a value to hash.
            this.ProductName = string.Empty;
            this.UpdateVersion = new Version(0, 0, 0, 0);
            this.UpdateFilename = string.Empty;
            this.UpdateChecksum = new byte[0];
            this.UpdateTimestamp = DateTime.UtcNow;
            this.mUpdateInfoVersion = sCurrentUpdateInfoVersion;
        }

        public UpdateInformation(string productName, Version updateVersion, string updateFilename, DateTime updateTimestamp)
        {
            this.ProductName = productName;
            this.UpdateVersion = updateVersion;
            // Only the bare name is kept, because the download code joins it to a base URL. The
            // full path is still used to hash the file, so the file must exist and be readable
            // here.
            this.UpdateFilename = Path.GetFileName(updateFilename);
            this.UpdateChecksum = CalculateChecksum(updateFilename);
            this.UpdateTimestamp = updateTimestamp;
            this.mUpdateInfoVersion = sCurrentUpdateInfoVersion;
        }

        public string ProductName { get; private set; }

        public Version UpdateVersion { get; private set; }

        public string UpdateVersionString
        {
            get { return new Version(this.UpdateVersion.Major, this.UpdateVersion.Minor, Math.Max(this.UpdateVersion.Build, 0), Math.Max(this.UpdateVersion.Revision, 0)).ToString(4); }
            // Malformed text throws from the Version constructor, and the parser lets that
            // exception escape.
            private set { this.UpdateVersion = new Version(value); }
        }

        public string UpdateFilename { get; private set; }

        public DateTime UpdateTimestamp { get; private set; }

        public string UpdateTimeStampString
        {
            // The fixed invariant format keeps the text independent of the machine culture.
            // Anything finer than a millisecond is dropped, so a round-tripped DateTime can differ
            // from the original while its string, and thus the integrity hash, stays the same.
            get { return this.UpdateTimestamp.ToString(sTimestampStringFormat, CultureInfo.InvariantCulture); }
            // ParseExact throws unless the text matches the seventeen-digit format exactly.
            private set { this.UpdateTimestamp = DateTime.ParseExact(value, sTimestampStringFormat, CultureInfo.InvariantCulture); }
        }

        public byte[] UpdateChecksum { get; private set; }

        /// <summary>
        /// Hashes every field in the same text form the specification uses, each preceded by a
        /// fixed marker byte and followed by a fixed trailing text, so parsing and recomputing
        /// reproduces these bytes. The markers keep field boundaries apart: without them, product
        /// "ab" with version "c" and product "a" with version "bc" would hash alike.
        /// </summary>
        private byte[] CalculateIntegrityHash()
        {
            List<byte> fields = new List<byte>();
            fields.Add(0xC3);
            fields.AddRange(Encoding.UTF8.GetBytes(this.ProductName));
            fields.Add(0xB1);
            fields.AddRange(Encoding.UTF8.GetBytes(this.UpdateVersionString));
            fields.Add(0x01);
            fields.AddRange(Encoding.UTF8.GetBytes(this.UpdateFilename));
            fields.Add(0x5D);
            fields.AddRange(Encoding.UTF8.GetBytes(this.UpdateTimeStampString));
            fields.Add(0xB8);
            // The raw checksum bytes go in here, not their Base64 text.
            fields.AddRange(this.UpdateChecksum);
            fields.Add(0x7A);
            fields.AddRange(Encoding.UTF8.GetBytes("QuaraTro Product Update"));
            fields.Add(0x2D);
            byte[] hashdata = fields.ToArray();
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(hashdata);
            }
        }

        public bool VerifyChecksum(byte[] checksum)
        {
            // Compares byte by byte, so a checksum of a different length gives false.
            return this.UpdateChecksum.SequenceEqual(checksum);
        }

        /// <summary>
        /// Hashes the whole file. A missing file throws from File.OpenRead instead of returning
        /// false.
        /// </summary>
        public bool VerifyUpdateFile(string filename)
        {
            return VerifyChecksum(CalculateChecksum(filename));
        }

        /// <summary>
        /// Hashes from the stream's current position to its end, so callers must rewind first, as
        /// the download code does.
        /// </summary>
        public bool VerifyUpdateFile(Stream updatedata)
        {
            return VerifyChecksum(CalculateChecksum(updatedata));
        }

        public bool VerifyUpdateFile(byte[] updatedata)
        {
            return VerifyChecksum(CalculateChecksum(updatedata));
        }

        /// <summary>
        /// HTML encoding turns a double quote inside a value into an entity, so it cannot end the
        /// quoted value early. Base64 contains no quote or semicolon. The integrity hash covers the
        /// unencoded values, which is what the parser recomputes after decoding.
        /// </summary>
        public string ToUpdateInfoString()
        {
            string info = "Product=\"{0}\";Version=\"{1}\";Timestamp=\"{2}\";Filename=\"{3}\";Checksum=\"{4}\";Integrity=\"{5}\";";
            return String.Format(info, HttpUtility.HtmlEncode(this.ProductName), HttpUtility.HtmlEncode(this.UpdateVersionString), HttpUtility.HtmlEncode(this.UpdateTimeStampString), HttpUtility.HtmlEncode(this.UpdateFilename), Convert.ToBase64String(this.UpdateChecksum), Convert.ToBase64String(CalculateIntegrityHash()));
        }

        /// <summary>
        /// A small state machine does the parsing. A key is collected until '='. Outside quotes,
        /// characters are skipped until an opening quote, the quoted text becomes the value, and
        /// ';' starts the next key. For example, 'Product="X";' stores key "Product" with value
        /// "X". A quote or semicolon inside a key throws, a repeated key throws from
        /// Dictionary.Add, and unknown keys are ignored.
        /// </summary>
        public static UpdateInformation GenerateFromUpdateInfoString(string updateinfodata)
        {
            Dictionary<string, string> infodata = new Dictionary<string, string>();

            string field = string.Empty;
            string content = string.Empty;
            bool isField = true;
            bool isString = false;
            foreach (char c in updateinfodata)
            {
                if (isField)
                {
                    switch (c)
                    {
                        case '=':
                            isField = false;
                            break;
                        case '"':
                        case ';':
                            throw new ArgumentException("Argument \"updateinfodata\" contains malformed field strings.");
                        default:
                            field += c;
                            break;
                    }
                }
                else
                {
                    if (isString)
                    {
                        switch (c)
                        {
                            case '"':
                                isString = false;
                                // The key is trimmed, so whitespace or line breaks before a key
                                // name are tolerated. The value is kept verbatim.
                                infodata.Add(field.Trim(), content);
                                break;
                            default:
                                content += c;
                                break;
                        }
                    }
                    else
                    {
                        switch (c)
                        {
                            case '"':
                                isString = true;
                                break;
                            case ';':
                                isField = true;
                                // Both buffers are reset only here, so each pair must end with ';'
                                // before the next key begins.
                                field = string.Empty;
                                content = string.Empty;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            UpdateInformation info = new UpdateInformation();
            byte[] expectedIntegrityHash = new byte[0];
            foreach (KeyValuePair<string, string> entry in infodata)
            {
                // Keys match case-insensitively. Text fields are HTML-decoded to undo the encoding
                // applied when writing.
                switch (entry.Key.ToLowerInvariant())
                {
                    case "product":
                        info.ProductName = HttpUtility.HtmlDecode(entry.Value);
                        break;

                    case "version":
                        info.UpdateVersionString = HttpUtility.HtmlDecode(entry.Value);
                        break;

                    case "timestamp":
                        info.UpdateTimeStampString = HttpUtility.HtmlDecode(entry.Value);
                        break;

                    case "filename":
                        info.UpdateFilename = HttpUtility.HtmlDecode(entry.Value);
                        break;

                    case "checksum":
                        // Checksum and Integrity are Base64 and are not HTML-decoded. Invalid
                        // Base64 throws FormatException.
                        info.UpdateChecksum = Convert.FromBase64String(entry.Value);
                        break;

                    case "integrity":
                        expectedIntegrityHash = Convert.FromBase64String(entry.Value);
                        break;

                    default:
                        break;
                }
            }
            // Because the hash is recomputed over the parsed values, a change to any field,
            // including the checksum, changes it. A missing Integrity field leaves the expected
            // value empty, which never equals a 32-byte SHA-256 hash.
            byte[] actualIntegrityHash = info.CalculateIntegrityHash();
            if (!actualIntegrityHash.SequenceEqual(expectedIntegrityHash))
            {
                throw new ArgumentException("Argument \"updateinfodata\" did not pass the integrity check.");
            }
            return info;
        }

        public static byte[] CalculateChecksum(string filename)
        {
            // The file is opened read-only and closed after hashing, and the stream overload reads
            // it to its end.
            using (FileStream fstream = File.OpenRead(filename))
            {
                return CalculateChecksum(fstream);
            }
        }

        public static byte[] CalculateChecksum(Stream data)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(data);
            }
        }

        public static byte[] CalculateChecksum(byte[] data)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(data);
            }
        }

        private static readonly int sCurrentUpdateInfoVersion = 1;

        /// <summary>
        /// The timestamp getter and setter share this one format, so writing and parsing agree.
        /// </summary>
        private static readonly string sTimestampStringFormat = "yyyyMMddHHmmssfff";
    }
}
