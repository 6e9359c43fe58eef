using RenveLor.Core.Models;

namespace RenveLor.Core.Services
{
    /// <summary>
    /// FW status
    /// </summary>
    public class FirmwareStatus
    {
        /// <summary>
        /// Machine number
        /// </summary>
        public string MachineNumber { get; }
        /// <summary>
        /// Version number
        /// </summary>
        public string VersionNumber { get; }
        /// <summary>
        /// Spec
        /// </summary>
        public string Spec { get; }
        /// <summary>
        /// Grade
        /// </summary>
        public string Grade { get; }

        /// <summary>
        /// initialize FW status
        /// </summary>
        /// <param name="machineNumber">machine number</param>
        /// <param name="versionNumber">version number</param>
        /// <param name="spec">spec</param>
        /// <param name="grade">grade</param>
        public FirmwareStatus(string machineNumber, string versionNumber, string spec, string grade)
        {
            // Immutable snapshot of the values given. None of them is validated or parsed.
            MachineNumber = machineNumber;
            VersionNumber = versionNumber;
            Spec = spec;
            Grade = grade;
        }
    }
}
