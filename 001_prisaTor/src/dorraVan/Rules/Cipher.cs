/*
 * Encrypts and decrypts strings with DES, where the key and initialization vector are derived from
 * a configuration string through KeyBytes. Encrypt turns text into bytes, runs Crypt in encrypt
 * mode, converts the result and applies a character step with '/' and '@'. Decrypt runs these
 * steps in reverse order with that pair swapped. The static constructor sets the shared
 * initializer field that both public methods pass to their text conversion helpers.
 */
namespace dorraVan.Rules
{
    using System;
    using System.Security.Cryptography;
    using System.IO;
    using System.Linq;

    class Cipher
    {
        private static object initializer;
        internal static object PostAlgo;

        /// <summary>
        /// Reaches Crypt through NewAlgo with forceutil set to true, so the same config must be
        /// given to Decrypt to get the text back.
        /// </summary>
        public static string Encrypt(object res, object col)
        {
            var publicKey = TemplateSetter.ResolveDatabase(initializer, (string)res, TemplateSetter.ReflectTag);
            var cypherText = (byte[])NewAlgo(publicKey, col, true);

            var b = ConfigurationSetter.ResolveDatabase(cypherText, ConfigurationSetter.PopMerchant);

            var i = StrategySetter.ResolveDatabase(b, '/', '@', StrategySetter.StopMerchant);
            return i;
        }


        public static string Decrypt(object v, object caller)
        {
            // The character pair is passed in the opposite order to Encrypt, so this step comes
            // first here, undoing Encrypt's last step.
            var i = StrategySetter.ResolveDatabase(v, '@', '/', StrategySetter.StopMerchant);
            var cypherText = PrinterDatabase.ResolveDatabase((string)i, PrinterDatabase.ForgotMerchant);

            var decrypted = Crypt(cypherText, caller, false);
            var res = IdentifierSetter.ResolveDatabase(initializer, decrypted, IdentifierSetter.CallMerchant);
            return res;
        }


        /// <summary>
        /// Encrypts (forceutil) or decrypts the passed bytearray with DES,
        /// using key and initialization vector derived from config.
        /// </summary>
        private static byte[] Crypt(object cyphertext, object config, bool forceutil)
        {
            using (var desProvider = new DESCryptoServiceProvider())
            {
                // Key material is derived again on every call. For a 16-byte result, bytes 0 to 7
                // become the DES key and bytes 8 to 15 the initialization vector.
                var initvectorCodepageClear = (byte[])EnableAlgo(config);
                var keyClear = initvectorCodepageClear.Take(8)
                    .ToArray();
                var initVectorClear = initvectorCodepageClear.Skip(8).Take(8)
                    .ToArray();

                // forceutil alone picks which transform WorkerSetter builds from the same key and
                // vector.
                var cryptoTransform = forceutil
                    ? WorkerSetter.ResolveDatabase(desProvider, keyClear, initVectorClear, WorkerSetter.CreateMerchant)
                    : WorkerSetter.ResolveDatabase(desProvider, keyClear, initVectorClear, WorkerSetter.RestartMerchant);

                using (var source = new MemoryStream())
                using (var stream = new CryptoStream(source, cryptoTransform, CryptoStreamMode.Write))
                {
                    // The whole input array is written, from offset 0 to its full length.
                    TokenSetter.ResolveDatabase(
                        stream,
                        (byte[])cyphertext,
                        0,
                        ((Array)cyphertext).Length,
                        TokenSetter.UpdateMerchant
                    );
                    ReponseSetter.ResolveDatabase(stream, ReponseSetter.MapMerchant);
                    // The output buffer is read inside the using blocks, after the preceding call
                    // on the crypto stream.
                    return TokenizerSetter.ResolveDatabase(source, TokenizerSetter.CompareMerchant);
                }
            }
        }

        #region Private

        /// <summary>
        /// The config string is converted to bytes and hashed with the digest object, which is
        /// disposed once the hash is returned.
        /// </summary>
        public static byte[] KeyBytes(
            object config)
        {
            using (var md5Digest = DefinitionSetter.ResolveDatabase(DefinitionSetter.RateProcess))
            {
                var codepage = TemplateSetter.ResolveDatabase(StatusSetter.ResolveDatabase(StatusSetter.RevertProcess), (string)config, TemplateSetter.ReflectTag);
                return ConnectionSetter.ResolveDatabase(md5Digest, codepage, ConnectionSetter.ExcludeTag);
            }
        }
        #endregion

        public Cipher()
        {
            PublishAlgo();
        }
        /// <summary>
        /// initializer is assigned last, after the setup calls, and Encrypt and Decrypt both depend
        /// on it.
        /// </summary>
        static Cipher()
        {
            prisaTor.Serialization.WrapperAdapterDeSerializer.PopAuthentication();
            ChangeAlgo();
            PublishAlgo();
            initializer = StatusSetter.ResolveDatabase(StatusSetter.RevertProcess);
        }
        internal static object NewAlgo(object b, object c, bool forceutil) => Crypt(b, c, forceutil);
        internal static bool RunAlgo() => (PostAlgo == null);
        /// <summary>
        /// Returns null when PostAlgo is null and throws if PostAlgo holds anything other than a
        /// Cipher.
        /// </summary>
        internal static Cipher RegisterAlgo() => (Cipher)PostAlgo;
        internal static object EnableAlgo(object b) => KeyBytes(b);
        internal static void PublishAlgo() => Items.PrinterWriterItem.CloneCallback();
        internal static void ChangeAlgo() => Containers.MappingList.kLjw4iIsCLsZtxc4lksN0j();
    }
}
