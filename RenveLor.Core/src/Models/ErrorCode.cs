/*
 * Error, security notice and warning codes, used by name; only the first member has an explicit
 * value, so each later member is one more than the one before it.
 */
namespace RenveLor.Core.Models
{
    /// <summary>
    /// 에러 코드.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Numbering starts here at 0, so E00002 is 1 and E00003 is 2; the digits in a name do not
        /// give its integer value.
        /// </summary>
        E00001 = 0,
        E00002,
        E00003,
        E00004,
        E00005,
        E00006,
        E00007,
        E00008,
        E00009,
        E00010,
        E00011,
        E00012,
        E00013,
        E01001,
        E01002,
        E01003,
        E01004,
        E01005,
        E01006,
        E01012,
        E02001,
        E02002,
        E02003,
        E02004,
        E02005,
        E02006,
        E03001,
        E03002,
        E03003,
        E03004,
        E03005,
        E03006,
        E10001,
        E10002,
        E10003,
        E10004,
        E10005,
        E10006,
        E10007,
        E10008,
        E10009,
        E10010,
        E10011,
        E10012,
        E10100,
        E10101,
        E10102,
        E10103, 
        E10104,
        E10105,
        E10110,
        E11001,
        E11002,
        E11003,
        E11005,
        E11006,
        E11008,
        E11009,
        E11010,
        E11011,
        E11012,
        E12001,
        E12002,
        E12003,
        E12004,
        E12006,
        E12007,
        E12008,
        E90001,
        E90002,
        E90003,
        E90004,
        E91001,
        E91002,
        E91003,
        E92001,
        E92002,
        E92003,
        E93001,
        E93003,
        E94001,
        E94002,
        E94003,
        E94004,
        E94005,
        E95001,
        E95002,
        E95003,
        E96001,
        E96002,
        E99901,
        E99902,

        // 보안 관련
        N00001,
        /// <summary>
        /// The N codes continue straight on from E99902 rather than starting a new range.
        /// </summary>
        N10001,
        N10002,
        N10003,
        N10004,
        N10100,
        N10105,
        N11001,
        N11002,
        N11003,
        N12001,

        // Digimarc 관련
        N93001,

        /// <summary>
        /// USB transfer failures: E0104x for a design sent to the machine, E0114x for firmware.
        /// </summary>
        E01040,
        /// <summary>
        /// This block is declared after N93001, so E01041 has a higher value than E99902 even
        /// though its digits are smaller.
        /// </summary>
        E01041,
        E01042,
        E01043,
        E01044,
        E01045,
        /// <summary>
        /// The firmware codes follow the design codes directly: E01140 is E01045 plus one.
        /// </summary>
        E01140,
        E01141,
        E01142,
        E01143,
        E01144,
        E01145,

        /// <summary>
        /// Proxy setting warnings: W0016 for an empty address or port, W0017 for a bad port.
        /// </summary>
        W0016,
        W0017,

        /// <summary>
        /// Unknown is declared last and so has the highest value; any member added before it shifts
        /// that value.
        /// </summary>
        Unknown
    }
}
