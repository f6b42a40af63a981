/*
 * Declares the checks on a whole executable application: the inherited name checks, the standard
 * package, unique TCP and UDP ports, and the file system identifier, plus a name generator for
 * clusters.
 */
using torneTec.Veos.Components.ValidationController.Interfaces.Validators.BaseValidators;
using torneTec.Veos.Libraries.DataModel;

namespace torneTec.Veos.Components.ValidationController.Interfaces.Validators
{
    /// <summary>
    /// Validator for <see cref="IExecutableApplication"/>.
    /// </summary>
    public interface IExecutableApplicationValidator : INamedEntityValidator<IExecutableApplication>
    {
        IValidationResult ValidateStandardCommunicationPackage(IExecutableApplication executableApplication);

        /// <summary>
        /// Both extra parameters default to null, so a caller may pass only the application; the
        /// process to skip is given by a string, not an object.
        /// </summary>
        IValidationResult ValidateUniqueTcpPorts(IExecutableApplication executableApplication, ushort? additionalPort = null, string? applicationProcessToIgnore = null);

        /// <summary>
        /// Has the same parameter shape and defaults as ValidateUniqueTcpPorts.
        /// </summary>
        IValidationResult ValidateUniqueUdpPorts(IExecutableApplication executableApplication, ushort? additionalPort = null, string? applicationProcessToIgnore = null);

        /// <summary>
        /// Checks the current identifier; ValidateNewFileSystemIdentifier below takes a proposed
        /// one as its own argument.
        /// </summary>
        IValidationResult ValidateFileSystemIdentifier(IExecutableApplication executableApplication);

        IValidationResult ValidateNewFileSystemIdentifier(IExecutableApplication executableApplication, string newFileSystemIdentifier);

        /// <summary>
        /// Returns a string and depends on the protocol argument.
        /// </summary>
        string GetNextAutoClusterName(IExecutableApplication executableApplication, BusProtocol protocol);
    }
}
