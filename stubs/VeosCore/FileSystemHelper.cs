// Stand-in for VeosCore, a library of the tool this component runs in.
using System.Linq;

namespace torneTec.Veos.Libraries.VeosCore.FileSystem
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Characters that file names may not hold on any of the supported systems.
        /// </summary>
        private const string ForbiddenCharacters = "<>:\"/\\|?*";

        /// <summary>
        /// Whether <paramref name="identifier"/> can name a file: not blank, no forbidden or control characters, and no whitespace unless allowed.
        /// </summary>
        public static bool IsValidFileSystemIdentifier(string identifier, bool allowWhitespaces)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                return false;
            }

            return !identifier.Any(c => ForbiddenCharacters.Contains(c) || char.IsControl(c) || (!allowWhitespaces && char.IsWhiteSpace(c)));
        }
    }
}
