/*
 * Shared test helpers: Start builds and starts a ValidationControllerComponent and hands back its
 * IValidationController part. Rules and Tree flatten a result tree for lookup by rule name.
 * Application and Process build a minimal model whose download file exists on disk, and Signature,
 * Sha512 and TempFile produce checksums and files for it. Start(RSA) registers a key for version
 * "1.0", the same version Process sets, which lets signature checks pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using torneTec.Veos.Components;
using torneTec.Veos.Components.ApplicationCoreServices.CryptographyService;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

// The validators are singletons that the component's start initializes: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torneTec.Veos.Components.ValidationController.Tests
{
    /// <summary>
    /// Does the host's part: starts the component and builds small models.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Each call builds a new component whose core services carry the given accessor, or a
        /// fresh one when none is passed; Start runs before the IValidationController part is
        /// fetched.
        /// </summary>
        internal static IValidationController Start(CryptographyServiceAccessor cryptographyServiceAccessor = null)
        {
            var component = new ValidationControllerComponent
            {
                RpApplicationCoreServices = new StandInApplicationCoreServices(cryptographyServiceAccessor ?? new CryptographyServiceAccessor()),
            };
            component.Start();
            return component.GetOfferedComponentPart<IValidationController>();
        }

        /// <summary>
        /// The results of <paramref name="result"/>'s tree that the rule <paramref name="ruleName"/> gave.
        /// </summary>
        internal static IEnumerable<IValidationResult> Rules(IObjectValidationResult result, string ruleName)
        {
            // Matches the rule name exactly, so a test gets an empty sequence when the rule did
            // not report.
            return Tree(result).SelectMany(o => o.PropertyResults).Where(r => r.ValidationRuleName == ruleName);
        }

        internal static IEnumerable<IObjectValidationResult> Tree(IObjectValidationResult result)
        {
            // Pre-order: a node's own result comes before those of its children, recursively.
            return new[] { result }.Concat(result.ChildrenResults.SelectMany(Tree));
        }

        /// <summary>
        /// Starts the component with the public key of <paramref name="signingKey"/> for the VPU version "1.0".
        /// </summary>
        internal static IValidationController Start(RSA signingKey)
        {
            var cryptographyServiceAccessor = new CryptographyServiceAccessor();
            // Registers the key only for version "1.0", as DER SubjectPublicKeyInfo.
            cryptographyServiceAccessor.SetPublicKey("1.0", signingKey.ExportSubjectPublicKeyInfo());
            return Start(cryptographyServiceAccessor);
        }

        internal static Checksum Signature(RSA signingKey, string path)
        {
            // Signs the file's bytes as they are now with RSA-PSS over SHA-512 and stores the
            // signature base64-encoded.
            byte[] signature = signingKey.SignData(File.ReadAllBytes(path), HashAlgorithmName.SHA512, RSASignaturePadding.Pss);
            return new Checksum { Algorithm = ChecksumAlgorithm.RSASSAPSSwithSHA512, Value = Convert.ToBase64String(signature) };
        }

        internal static Checksum Sha512(string path)
        {
            // Convert.ToHexString gives uppercase hex of the SHA-512 of the file's current bytes.
            return new Checksum { Algorithm = ChecksumAlgorithm.SHA512, Value = Convert.ToHexString(SHA512.HashData(File.ReadAllBytes(path))) };
        }

        internal static string TempFile(string content = "content")
        {
            // A GUID in "N" format keeps each path unique across calls.
            string path = Path.Combine(Path.GetTempPath(), "validation-tests-" + Guid.NewGuid().ToString("N"));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// An application with one application process whose download file exists.
        /// </summary>
        internal static ExecutableApplication Application(out ApplicationProcess process)
        {
            // FileSystemIdentifier matches the name, here and in Process.
            var application = new ExecutableApplication("App") { FileSystemIdentifier = "App" };
            process = Process(application, "P1");
            return application;
        }

        internal static ApplicationProcess Process(ExecutableApplication application, string name)
        {
            // Version "1.0" matches the key that Start(RSA) registers, and the application of the
            // constructor argument becomes the process's parent.
            var process = new ApplicationProcess(application, name) { FileSystemIdentifier = name, Version = "1.0" };
            process.TargetSoftware = new TargetSoftware { BaseStepSize = 0.001 };
            ((ApplicationProcessFileReferences)process.FileReferences).DownloadFile = new FileReference(process, TempFile(), FileType.Application);
            return process;
        }

        internal static OutSignal<T> Out<T>(IPort port, string name, SignalDataType dataType)
        {
            // Origin is "port/name", and the short element path is the bare name.
            return new OutSignal<T>(port, name) { DataType = dataType, Origin = port.Name + "/" + name, ShortElementPath = name };
        }

        internal static InSignal<T> In<T>(IPort port, string name, SignalDataType dataType)
        {
            return new InSignal<T>(port, name) { DataType = dataType, Origin = port.Name + "/" + name, ShortElementPath = name };
        }
    }
}
