/*
 * Static helpers for the storage layer. They map request bar types and widths to ushort time-frame
 * codes, and convert timestamps to and from minutes after a UTC 1900 base. They also build string
 * and packed integer keys for a symbol and time frame, and turn symbol text into Base64 AES
 * ciphertext and back. The AES key is derived once and cached in HashKey, so every later encrypt
 * and decrypt in the process uses the same bytes. The packed-key helpers undo each other as long
 * as the width code stays below the 10,000 multiplier.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace SQLiteEntity
{
    public class DbUtilities
    {
        /// <summary>
        /// Kind is set to Utc, so every DateTime that ToDateTime returns carries Utc kind.
        /// </summary>
        private static DateTime baseTimeSince1900 = DateTime.SpecifyKind(new DateTime(1900, 1, 1), DateTimeKind.Utc);

        /// <summary>
        /// Minute bars fold the width into the code: width 5 gives 1005 inside the market (isINMK
        /// true) and 2005 outside. Daily through yearly bars get fixed codes 1 to 5, and any other
        /// bar type returns UNKNOWN (99). For the code to survive GetSymbolInfoEntityKey, the width
        /// must stay below 9000 inside the market and below 8000 outside.
        /// </summary>
        public static ushort GetBarWidthType(int barType, int barWidth, bool isINMK)
        {
            ushort type = DbBarWithType.UNKNOWN;

            switch ((DbBarType)barType)
            {
                case DbBarType.MINUTE:
                    if (isINMK)
                    {
                        type =  (ushort)(DbBarWithType.MINUTE_INMK + barWidth);
                    }
                    else
                    {
                        type =  (ushort)(DbBarWithType.MINUTE_EXMK + barWidth);
                    }
                    break;

                case DbBarType.DAILY:
                    type = DbBarWithType.DAY;
                    break;

                case DbBarType.WEEKLY:
                    type = DbBarWithType.WEEK;
                    break;

                case DbBarType.MONTHLY:
                    type = DbBarWithType.MONTH;
                    break;

                case DbBarType.QUARTERLY:
                    type = DbBarWithType.QUARTER;
                    break;

                case DbBarType.YEARLY:
                    type = DbBarWithType.YEAR;
                    break;
            }
            return type;
        }

        /// <summary>
        /// The bound is inclusive, so a 30-minute bar returns true. Every non-minute bar type
        /// returns false.
        /// </summary>
        public static Boolean IsLessThanThirtyMinute(int barType, int barWidth)
        {
            Boolean isLessThanThirtyMinute = false;

            if ((DbBarType)barType == DbBarType.MINUTE && barWidth <= 30)
            {
                isLessThanThirtyMinute = true;
            }

            return isLessThanThirtyMinute;
        }

        /// <summary>
        /// Only widths 0, 1, 5, 15, 30, 60, 120 and 240 get a code here; any other minute width,
        /// such as 10, stays UNKNOWN. The enum is narrowed to a byte on return.
        /// </summary>
        public static byte GetBarWidthTypeOld(int barType, int barWidth)
        {
            DbBarWithTypeOld type = DbBarWithTypeOld.UNKNOWN;

            switch ((DbBarType)barType)
            {
                case DbBarType.MINUTE:
                    if (barWidth == 0)
                    {
                        type = DbBarWithTypeOld.TICK;
                    }
                    else if(barWidth == 1)
                    {
                        type = DbBarWithTypeOld.MINUTE_1;
                    }
                    else if(barWidth == 5)
                    {
                        type = DbBarWithTypeOld.MINUTE_5;
                    }
                    else if (barWidth == 15)
                    {
                        type = DbBarWithTypeOld.MINUTE_15;
                    }
                    else if (barWidth == 30)
                    {
                        type = DbBarWithTypeOld.MINUTE_30;
                    }
                    else if (barWidth == 60)
                    {
                        type = DbBarWithTypeOld.HOUR_1;
                    }
                    else if (barWidth == 120)
                    {
                        type = DbBarWithTypeOld.HOUR_2;
                    }
                    else if (barWidth == 240)
                    {
                        type = DbBarWithTypeOld.HOUR_4;
                    }
                    break;

                case DbBarType.DAILY:
                    type = DbBarWithTypeOld.DAY;
                    break;

                case DbBarType.WEEKLY:
                    type = DbBarWithTypeOld.WEEK;
                    break;

                case DbBarType.MONTHLY:
                    type = DbBarWithTypeOld.MONTH;
                    break;

                case DbBarType.QUARTERLY:
                    type = DbBarWithTypeOld.QUARTER;
                    break;

                case DbBarType.YEARLY:
                    type = DbBarWithTypeOld.YEAR;
                    break;
            }

            return (byte)type;
        }

        /// <summary>
        /// DateTime subtraction ignores Kind, so a local barDT is measured as if it were UTC.
        /// Example: a time exactly one day after the base gives 1440.0, and fractional minutes are
        /// kept.
        /// </summary>
        public static double TotalMinutesFrom1900(DateTime barDT)
        {
            TimeSpan diffTS = barDT - baseTimeSince1900;
            return diffTS.TotalMinutes;
        }

        /// <summary>
        /// Inverse of TotalMinutesFrom1900. The result has Utc kind because AddMinutes keeps the
        /// kind of the base.
        /// </summary>
        public static DateTime ToDateTime(double totalMinutesFrom1900)
        {
            return baseTimeSince1900.AddMinutes(totalMinutesFrom1900);
        }

        /// <summary>
        /// Example: symbol "XYZ" with time frame 5 gives "XYZ__5".
        /// </summary>
        public static String GetSymbolKey(string symbol, int timeFrame)
        {
            return (symbol + "__" + timeFrame);
        }

        #region Aes Encrypt and Decrypt for Symbol
        private const String SALT = "SALT_PLACEHOLDER";
        private const String CRYPTO_KEY = "CRYPTO_KEY_PLACEHOLDER";

        /// <summary>
        /// Public and static: once it is set, by GetHashKey or directly, it is the key for every
        /// later encrypt and decrypt call.
        /// </summary>
        public static byte[] HashKey;

        public static string EncryptSymbol(String symbol)
        {
            return Encrypt(GetHashKey(CRYPTO_KEY), symbol);
        }

        public static String DecryptSymbol(String encryptSymbol)
        {
            return Decrypt(GetHashKey(CRYPTO_KEY), encryptSymbol);
        }

        /// <summary>
        /// On first use it derives 16 bytes, an AES-128 key, with Rfc2898DeriveBytes from the given
        /// key and the UTF-8 salt. Later calls return the cached bytes whatever cryptoKey is
        /// passed.
        /// </summary>
        private static byte[] GetHashKey(string cryptoKey)
        {
            if (HashKey == null)
            {
                byte[] hashSaltBytes = (new UTF8Encoding()).GetBytes(SALT);
                HashKey = (new Rfc2898DeriveBytes(cryptoKey, hashSaltBytes)).GetBytes(16);
            }

            return HashKey;
        }

        /// <summary>
        /// The same 16 bytes serve as both key and IV, so the output is deterministic: one symbol
        /// always yields the same Base64 string, and encrypted symbols can be matched by string
        /// equality. FlushFinalBlock writes the padded last block before the buffer is read.
        /// </summary>
        private static string Encrypt(byte[] key, string data)
        {
            using (var aes = new AesManaged { Key = key, IV = key })

            using (var encryptedStream = new MemoryStream())

            using (var stream = new CryptoStream(encryptedStream, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                byte[] unencryptedBytes = Encoding.UTF8.GetBytes(data);
                stream.Write(unencryptedBytes, 0, unencryptedBytes.Length);
                stream.FlushFinalBlock();
                stream.Close();

                return Convert.ToBase64String(encryptedStream.ToArray());
            }
        }

        /// <summary>
        /// Closing the CryptoStream writes the last block and strips its padding, which is why
        /// result is read only after Close. Input that is not Base64 throws FormatException. Input
        /// encrypted under another key usually fails the padding check and throws
        /// CryptographicException.
        /// </summary>
        private static string Decrypt(byte[] key, string data)
        {
            using (var provider = new AesManaged { Key = key, IV = key })
            using (var result = new MemoryStream())
            using (var writer = new CryptoStream(result, provider.CreateDecryptor(), CryptoStreamMode.Write))
            {
                byte[] encryptedBytes = Convert.FromBase64String(data);
                writer.Write(encryptedBytes, 0, encryptedBytes.Length);
                writer.Flush();
                writer.Close();

                byte[] decryptedBytes = result.ToArray();
                return Encoding.UTF8.GetString(decryptedBytes, 0, decryptedBytes.Length);
            };
        }
        #endregion

        /// <summary>
        /// Packs the id and code into one int: symbol 12 with code 2005 gives 122005. For any
        /// ushort id the product stays under int.MaxValue, since 65535 × 10000 = 655,350,000.
        /// </summary>
        public static int GetSymbolInfoEntityKey(int symbolId, ushort dbBarWidthType)
        {
            return (symbolId * CONST_HASHKEY + dbBarWidthType);
        }

        /// <summary>
        /// Example: 122005 % 10000 = 2005.
        /// </summary>
        public static ushort GetDbBarWidthTypeFromSymbolInfoEntityKey(int key)
        {
            return (ushort)((key) % CONST_HASHKEY);
        }

        /// <summary>
        /// Example: integer division gives 122005 / 10000 = 12.
        /// </summary>
        public static int GetSymbolIdFromSymbolInfoEntityKey(int key)
        {
            return (key) / CONST_HASHKEY;
        }

        private const int CONST_HASHKEY = 10000; // time frame values must stay below 10,000
    }
}
