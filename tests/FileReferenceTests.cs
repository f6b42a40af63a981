/*
 * Tests the file reference checks of the full validation: each referenced file must exist and have
 * a type that fits the list that holds it. A checksum, either a SHA-512 hash or an RSA-PSS
 * signature, is compared against the file only in the phases that verify files. A signature needs
 * a public key registered for the process's Version. DownloadFileResult runs a full validation in
 * one phase and returns the single download file result.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using torneTec.Veos.Components.ValidationController.Enums;
using torneTec.Veos.Components.ValidationController.Interfaces;
using torneTec.Veos.Libraries.DataModel;
using Xunit;

namespace torneTec.Veos.Components.ValidationController.Tests
{
    public class FileReferenceTests
    {
        /// <summary>
        /// Rule name of the download file check, shared by the helpers and asserts below.
        /// </summary>
        private const string DownloadFileRule = "ValidateFileReferenceTypeAndChecksum.DownloadFile";

        private static IValidationResult DownloadFileResult(IValidationController controller, ExecutableApplication application, ValidationPhasesEnum phase)
        {
            return Host.Rules(controller.StartValidation(application, phase), DownloadFileRule).Single();
        }

        [Fact]
        public void HashesAndSignaturesAreVerifiedInThePhasesThatVerifyFiles()
        {
            using RSA signingKey = RSA.Create(2048);
            // The controller gets the public key for version "1.0", which Host.Process gives every
            // process.
            var controller = Host.Start(signingKey);
            var application = Host.Application(out var process);
            var downloadFile = (FileReference)process.FileReferences.DownloadFile;

            // A hex SHA-512 of the current content passes in Ready, and a signature of the same
            // content passes in Terminated.
            downloadFile.Checksum = Host.Sha512(downloadFile.FullName);
            Assert.Equal(ValidationResultLevelsEnum.OK, DownloadFileResult(controller, application, ValidationPhasesEnum.Ready).Level);
            downloadFile.Checksum = Host.Signature(signingKey, downloadFile.FullName);
            Assert.Equal(ValidationResultLevelsEnum.OK, DownloadFileResult(controller, application, ValidationPhasesEnum.Terminated).Level);

            // The file changes after it was signed: only the phases that verify files see it.
            File.AppendAllText(downloadFile.FullName, "changed");
            // Both does not verify file content, so the changed file still passes there, while
            // Start and Build catch it.
            Assert.Equal(ValidationResultLevelsEnum.OK, DownloadFileResult(controller, application, ValidationPhasesEnum.Both).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, DownloadFileResult(controller, application, ValidationPhasesEnum.Start).Level);
            Assert.Equal(ValidationResultLevelsEnum.Error, DownloadFileResult(controller, application, ValidationPhasesEnum.Build).Level);
            // A well-formed hash of another file's content is still an error.
            downloadFile.Checksum = new Checksum { Algorithm = ChecksumAlgorithm.SHA512, Value = Host.Sha512(Host.TempFile("other")).Value };
            Assert.Equal(ValidationResultLevelsEnum.Error, DownloadFileResult(controller, application, ValidationPhasesEnum.Start).Level);
        }

        [Fact]
        public void SignatureNeedsAKeyForTheVpuVersion()
        {
            using RSA signingKey = RSA.Create(2048);
            var controller = Host.Start(signingKey);
            var application = Host.Application(out var process);
            var downloadFile = (FileReference)process.FileReferences.DownloadFile;
            downloadFile.Checksum = Host.Signature(signingKey, downloadFile.FullName);

            process.Version = "2.0";
            // No key is registered for "2.0", so the signature cannot be checked.
            Assert.Equal(ValidationResultLevelsEnum.Error, DownloadFileResult(controller, application, ValidationPhasesEnum.Start).Level);

            // An empty version gives an error whose reason says the signature version could not be
            // determined.
            process.Version = "";
            var result = DownloadFileResult(controller, application, ValidationPhasesEnum.Start);
            Assert.Equal(ValidationResultLevelsEnum.Error, result.Level);
            Assert.StartsWith("Could not determine signature version", result.Reason);
        }

        [Fact]
        public void MissingFilesAndUnexpectedFileTypesAreErrors()
        {
            var controller = Host.Start();
            var application = Host.Application(out var process);
            var fileReferences = (ApplicationProcessFileReferences)process.FileReferences;
            // Points the download file at a path that does not exist.
            fileReferences.DownloadFile = new FileReference(process, Path.Combine(Path.GetTempPath(), "missing-download-file"), FileType.Application);
            // The variable description results come in the order the files were added: the map
            // file passes and the Description file fails.
            fileReferences.VariableDescriptions.Add(new FileReference(process, Host.TempFile(), FileType.MapFile));
            fileReferences.VariableDescriptions.Add(new FileReference(process, Host.TempFile(), FileType.Description));
            // An Application type file in the XIL API mapping list is an error, while a
            // MachineApplication file on a target machine passes.
            fileReferences.XilApiMappingFiles.Add(new FileReference(process, Host.TempFile(), FileType.Application));
            var machine = new TargetMachine(application, "TM") { FileSystemIdentifier = "TM" };
            ((TargetMachineFileReferences)machine.FileReferences).MachineApplicationFiles.Add(new FileReference(machine, Host.TempFile(), FileType.MachineApplication));

            var result = controller.StartValidation(application, ValidationPhasesEnum.Both);

            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, DownloadFileRule).Single().Level);
            Assert.Equal(
                new[] { ValidationResultLevelsEnum.OK, ValidationResultLevelsEnum.Error },
                Host.Rules(result, "ValidateFileReferenceTypeAndChecksum.VariableDescription").Select(r => r.Level));
            Assert.Equal(ValidationResultLevelsEnum.Error, Host.Rules(result, "ValidateFileReferenceTypeAndChecksum.XilApiMappingFile").Single().Level);
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(result, "ValidateFileReferenceTypeAndChecksum.machineApplicationFile").Single().Level);

            // A map file needs a trace definition beside it.
            Assert.Equal(ValidationResultLevelsEnum.Warning, Host.Rules(controller.StartValidation(application, ValidationPhasesEnum.Ready), "ValidateTraceFile").Single().Level);
            // Adding a TraceDefinition to the same variable description list clears the
            // Ready-phase warning.
            fileReferences.VariableDescriptions.Add(new FileReference(process, Host.TempFile(), FileType.TraceDefinition));
            Assert.Equal(ValidationResultLevelsEnum.OK, Host.Rules(controller.StartValidation(application, ValidationPhasesEnum.Ready), "ValidateTraceFile").Single().Level);
        }
    }
}
