#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Fcmcore {

  /// <summary>Holder for reflection information generated from FCM_app.proto</summary>
  public static partial class FCMAppReflection {
    #region Descriptor

    /// <summary>File descriptor for FCM_app.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before the first access to any static member. This
      // getter therefore sees the field already assigned. If that constructor threw, every access
      // fails with a TypeInitializationException rather than returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and read only through Descriptor. Nothing shown
    /// replaces it afterwards, so every caller in the process shares the same descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this exactly once and blocks other threads until it finishes. Concurrent first
    /// calls to Descriptor therefore cannot build two descriptors. The order inside is fixed: the
    /// bytes must be decoded before FromGeneratedCode can parse them. A failure at either step,
    /// such as malformed Base64 or bytes that disagree with the type tree, leaves the whole class
    /// unusable for the life of the process.
    /// </summary>
    static FCMAppReflection() {
      // string.Concat joins the chunks in the order written, and that order matters: the trailing
      // "==" padding is valid only at the very end of Base64 input. Each full chunk is 60
      // characters, a multiple of 4, so splitting the text this way changes nothing in the decoded
      // bytes. The result is a serialized descriptor, not message data.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg1GQ01fYXBwLnByb3RvEgdmY21jb3JlIisKC1NlZ21lbnRMaW5lEg0KBWVu",
            "ZF94GAEgASgFEg0KBWVuZF95GAIgASgFIn0KDVNlZ21lbnRCZXppZXISEgoK",
            "Y29udHJvbDFfeBgBIAEoBRISCgpjb250cm9sMV95GAIgASgFEhIKCmNvbnRy",
            "b2wyX3gYAyABKAUSEgoKY29udHJvbDJfeRgEIAEoBRINCgVlbmRfeBgFIAEo",
            "BRINCgVlbmRfeRgGIAEoBSJwChNTZWdtZW50TGluZU9yQmV6aWVyEiQKBGxp",
            "bmUYASABKAsyFC5mY21jb3JlLlNlZ21lbnRMaW5lSAASKAoGYmV6aWVyGAIg",
            "ASgLMhYuZmNtY29yZS5TZWdtZW50QmV6aWVySABCCQoHc2VnbWVudCKEFwoL",
            "U2F2ZUZjbURhdGESOwoLZmlsZV9oZWFkZXIYASABKAsyJi5mY21jb3JlLlNh",
            "dmVGY21EYXRhLkZpbGVIZWFkZXJTZWN0aW9uEkIKD2N1dF9kYXRhX2hlYWRl",
            "chgCIAEoCzIpLmZjbWNvcmUuU2F2ZUZjbURhdGEuQ3V0RGF0YUhlYWRlclNl",
            "Y3Rpb24SSAoScGllY2VfdGFibGVfaGVhZGVyGAMgASgLMiwuZmNtY29yZS5T",
            "YXZlRmNtRGF0YS5QaWVjZVRhYmxlSGVhZGVyU2VjdGlvbhrfAQoRRmlsZUhl",
            "YWRlclNlY3Rpb24SGQoRZm9ybWF0X2lkZW50aWZpZXIYASABKAkSIgoadGh1",
            "bWJuYWlsX2Jsb2NrX3NpemVfd2lkdGgYAiABKAUSIwobdGh1bWJuYWlsX2Js",
            "b2NrX3NpemVfaGVpZ2h0GAMgASgFEhcKD3RodW1ibmFpbF9ieXRlcxgEIAEo",
            "DBIgChhzdG9yYWdlX21hY2hpbmVfbW9kZWxfaWQYBSABKAkSGAoQc2F2ZV9t",
            "YWNoaW5lX3ZlchgGIAEoDRIRCglmaWxlX3R5cGUYByABKA0a4AIKFEN1dERh",
            "dGFIZWFkZXJTZWN0aW9uEhYKDmN1dHRpbmdfbWF0X2lkGAEgASgNEhYKDmN1",
            "dF9hcmVhX3dpZHRoGAIgASgNEhcKD2N1dF9hcmVhX2hlaWdodBgDIAEoDRIZ",
            "ChFhbGlnbl9tYXJrX25lZWRlZBgEIAEoCBISCgphbGlnbl9mbGFnGAUgASgN",
            "EhgKEGFsaWduX21hcmtfY291bnQYBiABKA0SFQoNYWxpZ25fbWFyazFfeBgH",
            "IAEoBRIVCg1hbGlnbl9tYXJrMV95GAggASgFEhUKDWFsaWduX21hcmsyX3gY",
            "CSABKAUSFQoNYWxpZ25fbWFyazJfeRgKIAEoBRIVCg1hbGlnbl9tYXJrM194",
            "GAsgASgFEhUKDWFsaWduX21hcmszX3kYDCABKAUSFQoNYWxpZ25fbWFyazRf",
            "eBgNIAEoBRIVCg1hbGlnbl9tYXJrNF95GA4gASgFGuQQChdQaWVjZVRhYmxl",
            "SGVhZGVyU2VjdGlvbhIjCht0b3RhbF9udW1iZXJfb2ZfcGllY2VfdHlwZXMY",
            "ASABKA0SXQoUcGllY2VfaGVhZGVyX3NlY3Rpb24YAiADKAsyPy5mY21jb3Jl",
            "LlNhdmVGY21EYXRhLlBpZWNlVGFibGVIZWFkZXJTZWN0aW9uLlBpZWNlSGVh",
            "ZGVyU2VjdGlvbhrEDwoSUGllY2VIZWFkZXJTZWN0aW9uEg0KBXdpZHRoGAEg",
            "ASgFEg4KBmhlaWdodBgCIAEoBRILCgNhMTEYAyABKAISCwoDYTIxGAQgASgC",
            "EgsKA2ExMhgFIAEoAhILCgNhMjIYBiABKAISCwoDYTEzGAcgASgCEgsKA2Ey",
            "MxgIIAEoAhISCgpwYXRoX2NvdW50GAkgASgNEhYKDmlzX3JvbGxfZmVlZGVy",
            "GAogASgIEm4KE3BhdGhfaGVhZGVyX3NlY3Rpb24YCyADKAsyUS5mY21jb3Jl",
            "LlNhdmVGY21EYXRhLlBpZWNlVGFibGVIZWFkZXJTZWN0aW9uLlBpZWNlSGVh",
            "ZGVyU2VjdGlvbi5QYXRoSGVhZGVyU2VjdGlvbhqkDQoRUGF0aEhlYWRlclNl",
            "Y3Rpb24SZgoEbGluZRgBIAEoCzJWLmZjbWNvcmUuU2F2ZUZjbURhdGEuUGll",
            "Y2VUYWJsZUhlYWRlclNlY3Rpb24uUGllY2VIZWFkZXJTZWN0aW9uLlBhdGhI",
            "ZWFkZXJTZWN0aW9uLkxpbmVIABJyCgpyaGluZXN0b25lGAIgASgLMlwuZmNt",
            "Y29yZS5TYXZlRmNtRGF0YS5QaWVjZVRhYmxlSGVhZGVyU2VjdGlvbi5QaWVj",
            "ZUhlYWRlclNlY3Rpb24uUGF0aEhlYWRlclNlY3Rpb24uUmhpbmVzdG9uZUgA",
            "Eg8KB2lzX29wZW4YAyABKAgSdAoNY3V0X2RyYXdfdHlwZRgEIAEoDjJdLmZj",
            "bWNvcmUuU2F2ZUZjbURhdGEuUGllY2VUYWJsZUhlYWRlclNlY3Rpb24uUGll",
            "Y2VIZWFkZXJTZWN0aW9uLlBhdGhIZWFkZXJTZWN0aW9uLkN1dERyYXdUeXBl",
            "EiMKG3BhaW50X3RoZV9mYWNlX3doZW5fZHJhd2luZxgFIAEoCBIcChRuZWVk",
            "X2FkanVzdF9wb3NpdGlvbhgGIAEoCBJ8CgxsaW5lX3NlZ21lbnQYByABKAsy",
            "ZC5mY21jb3JlLlNhdmVGY21EYXRhLlBpZWNlVGFibGVIZWFkZXJTZWN0aW9u",
            "LlBpZWNlSGVhZGVyU2VjdGlvbi5QYXRoSGVhZGVyU2VjdGlvbi5MaW5lU2Vn",
            "bWVudFNlY3Rpb25IARKIAQoScmhpbmVzdG9uZV9zZWdtZW50GAggASgLMmou",
            "ZmNtY29yZS5TYXZlRmNtRGF0YS5QaWVjZVRhYmxlSGVhZGVyU2VjdGlvbi5Q",
            "aWVjZUhlYWRlclNlY3Rpb24uUGF0aEhlYWRlclNlY3Rpb24uUmhpbmVTdG9u",
            "ZVNlZ21lbnRTZWN0aW9uSAESFgoOaXNfcGVyZm9yYXRpbmcYCSABKAgSEQoJ",
            "aXNfZW1ib3NzGAogASgIEg8KB2lzX2ZvaWwYCyABKAgSGAoQaXNfb25seV9m",
            "b3JfZHJhdxgMIAEoCBovCgRMaW5lEhIKCmxpbmVfY291bnQYASABKA0SEwoL",
            "cG9pbnRfY291bnQYAiABKA0aIQoKUmhpbmVzdG9uZRITCgtwb2ludF9jb3Vu",
            "dBgBIAEoDRrpAwoSTGluZVNlZ21lbnRTZWN0aW9uEg4KBmNsb3NlZBgBIAEo",
            "CBIhChlzdGFydF9wb2ludF9jb29yZGluYXRlc194GAIgASgFEiEKGXN0YXJ0",
            "X3BvaW50X2Nvb3JkaW5hdGVzX3kYAyABKAUSggEKDG91dGxpbmVfbGlzdBgE",
            "IAMoCzJsLmZjbWNvcmUuU2F2ZUZjbURhdGEuUGllY2VUYWJsZUhlYWRlclNl",
            "Y3Rpb24uUGllY2VIZWFkZXJTZWN0aW9uLlBhdGhIZWFkZXJTZWN0aW9uLkxp",
            "bmVTZWdtZW50U2VjdGlvbi5PdXRsaW5lGvcBCgdPdXRsaW5lEpMBChRvdXRs",
            "aW5lX2NvbnRyb2xfY29kZRgBIAEoDjJ1LmZjbWNvcmUuU2F2ZUZjbURhdGEu",
            "UGllY2VUYWJsZUhlYWRlclNlY3Rpb24uUGllY2VIZWFkZXJTZWN0aW9uLlBh",
            "dGhIZWFkZXJTZWN0aW9uLkxpbmVTZWdtZW50U2VjdGlvbi5PdXRsaW5lLkxp",
            "bmVUeXBlEjQKDmxpbmVfb3JfYmV6aWVyGAIgAygLMhwuZmNtY29yZS5TZWdt",
            "ZW50TGluZU9yQmV6aWVyIiAKCExpbmVUeXBlEggKBExJTkUQABIKCgZCRVpJ",
            "RVIQARrKAQoYUmhpbmVTdG9uZVNlZ21lbnRTZWN0aW9uEg4KBnJhZGl1cxgB",
            "IAEoDRJ/CgVwb2ludBgCIAMoCzJwLmZjbWNvcmUuU2F2ZUZjbURhdGEuUGll",
            "Y2VUYWJsZUhlYWRlclNlY3Rpb24uUGllY2VIZWFkZXJTZWN0aW9uLlBhdGhI",
            "ZWFkZXJTZWN0aW9uLlJoaW5lU3RvbmVTZWdtZW50U2VjdGlvbi5Qb2ludBod",
            "CgVQb2ludBIJCgF4GAEgASgFEgkKAXkYAiABKAUiXgoLQ3V0RHJhd1R5cGUS",
            "CAoETk9ORRAAEgcKA0NVVBABEggKBERSQVcQAhIKCgZFTUJPU1MQAxIICgRG",
            "T0lMEAQSDwoLUEVSRk9SQVRJTkcQBRILCgdDVVREUkFXEAdCCgoITGluZVR5",
            "cGVCEQoPc2VnbWVudF9zZWN0aW9uIr4YCgtMb2FkRmNtRGF0YRI7CgtmaWxl",
            "X2hlYWRlchgBIAEoCzImLmZjbWNvcmUuTG9hZEZjbURhdGEuRmlsZUhlYWRl",
            "clNlY3Rpb24SQgoPY3V0X2RhdGFfaGVhZGVyGAIgASgLMikuZmNtY29yZS5M",
            "b2FkRmNtRGF0YS5DdXREYXRhSGVhZGVyU2VjdGlvbhJIChJwaWVjZV90YWJs",
            "ZV9oZWFkZXIYAyABKAsyLC5mY21jb3JlLkxvYWRGY21EYXRhLlBpZWNlVGFi",
            "bGVIZWFkZXJTZWN0aW9uGtgCChFGaWxlSGVhZGVyU2VjdGlvbhIZChFmb3Jt",
            "YXRfaWRlbnRpZmllchgBIAEoCRIUCgxmaWxlX3ZlcnNpb24YAiABKAkSEgoK",
            "Y29udGVudF9pZBgDIAEoDRISCgpzaG9ydF9uYW1lGAQgASgMEhEKCWxvbmdf",
            "bmFtZRgFIAEoDBITCgthdXRoZXJfbmFtZRgGIAEoDBIRCgljb3B5cmlnaHQY",
            "ByABKAwSIgoadGh1bWJuYWlsX2Jsb2NrX3NpemVfd2lkdGgYCCABKAUSIwob",
            "dGh1bWJuYWlsX2Jsb2NrX3NpemVfaGVpZ2h0GAkgASgFEhcKD3RodW1ibmFp",
            "bF9ieXRlcxgKIAEoDBIgChhzdG9yYWdlX21hY2hpbmVfbW9kZWxfaWQYCyAB",
            "KAkSGAoQc2F2ZV9tYWNoaW5lX3ZlchgMIAEoDRIRCglmaWxlX3R5cGUYDSAB",
            "KA0a/gIKFEN1dERhdGFIZWFkZXJTZWN0aW9uEhYKDmN1dHRpbmdfbWF0X2lk",
            "GAEgASgNEhYKDmN1dF9hcmVhX3dpZHRoGAIgASgNEhcKD2N1dF9hcmVhX2hl",
            "aWdodBgDIAEoDRIcChRzZWFtX2FsbG93YW5jZV93aWR0aBgEIAEoDRIZChFh",
            "bGlnbl9tYXJrX25lZWRlZBgGIAEoCBISCgphbGlnbl9mbGFnGAcgASgNEhgK",
            "EGFsaWduX21hcmtfY291bnQYCCABKA0SFQoNYWxpZ25fbWFyazFfeBgJIAEo",
            "BRIVCg1hbGlnbl9tYXJrMV95GAogASgFEhUKDWFsaWduX21hcmsyX3gYCyAB",
            "KAUSFQoNYWxpZ25fbWFyazJfeRgMIAEoBRIVCg1hbGlnbl9tYXJrM194GA0g",
            "ASgFEhUKDWFsaWduX21hcmszX3kYDiABKAUSFQoNYWxpZ25fbWFyazRfeBgP",
            "IAEoBRIVCg1hbGlnbl9tYXJrNF95GBAgASgFGocRChdQaWVjZVRhYmxlSGVh",
            "ZGVyU2VjdGlvbhJdChRwaWVjZV9oZWFkZXJfc2VjdGlvbhgGIAMoCzI/LmZj",
            "bWNvcmUuTG9hZEZjbURhdGEuUGllY2VUYWJsZUhlYWRlclNlY3Rpb24uUGll",
            "Y2VIZWFkZXJTZWN0aW9uGowQChJQaWVjZUhlYWRlclNlY3Rpb24SMAoocGll",
            "Y2Vfd2lkdGhfYmVmb3JlX2FmZmluZV90cmFuc2Zvcm1hdGlvbhgBIAEoBRIx",
            "CilwaWVjZV9oZWlnaHRfYmVmb3JlX2FmZmluZV90cmFuc2Zvcm1hdGlvbhgC",
            "IAEoBRIoCiBhZmZpbmVfdHJhbnNmb3JtYXRpb25fbWF0cml4X2ExMRgDIAEo",
            "AhIoCiBhZmZpbmVfdHJhbnNmb3JtYXRpb25fbWF0cml4X2EyMRgEIAEoAhIo",
            "CiBhZmZpbmVfdHJhbnNmb3JtYXRpb25fbWF0cml4X2ExMhgFIAEoAhIoCiBh",
            "ZmZpbmVfdHJhbnNmb3JtYXRpb25fbWF0cml4X2EyMhgGIAEoAhIoCiBhZmZp",
            "bmVfdHJhbnNmb3JtYXRpb25fbWF0cml4X2ExMxgHIAEoAhIoCiBhZmZpbmVf",
            "dHJhbnNmb3JtYXRpb25fbWF0cml4X2EyMxgIIAEoAhIdChVleHBhbnNpb25f",
            "bGltaXRfdmFsdWUYCSABKAUSHQoVcmVkdWN0aW9uX2xpbWl0X3ZhbHVlGAog",
            "ASgFEhIKCmxhYmVsX2luZm8YCyABKAUSEwoLcGllY2VfbGFiZWwYDCADKAUS",
            "FgoObGljZW5zZV9kZXNpZ24YDSABKAgSFgoOc2VhbV9hbGxvd2FuY2UYDiAB",
            "KAgSLQolcHJvaGliaXRpb25fb2Zfc2VhbV9hbGxvd2FuY2Vfc2V0dGluZxgP",
            "IAEoCBIpCiFub19hc3BlY3RfcmF0aW9fY2hhbmdlX3Byb2hpYml0ZWQYECAB",
            "KAgSMgoqanVkZ2VfYnlfdXNpbmdfcGVyZmVjdF9tYXNrX2F0X2F1dG9fbGF5",
            "b3V0GBEgASgIEhQKDHRlc3RfcGF0dGVybhgSIAEoCBIbChNwcm9oaWJpdGlv",
            "bl9vZl9lZGl0GBMgASgIEhsKE3Byb2hpYml0aW9uX29mX3Rvb2wYFCABKAgS",
            "bgoTcGF0aF9oZWFkZXJfc2VjdGlvbhgVIAMoCzJRLmZjbWNvcmUuTG9hZEZj",
            "bURhdGEuUGllY2VUYWJsZUhlYWRlclNlY3Rpb24uUGllY2VIZWFkZXJTZWN0",
            "aW9uLlBhdGhIZWFkZXJTZWN0aW9uGq8JChFQYXRoSGVhZGVyU2VjdGlvbhIa",
            "ChJvcGVuX29yX2Nsb3NlX3BhdGgYASABKAgSEwoLcGF0aF90b19jdXQYAiAB",
            "KAgSFAoMcGF0aF90b19kcmF3GAMgASgIEh0KFXRhcmdldF9zZWFtX2FsbG93",
            "YW5jZRgEIAEoCBISCgpyaGluZXN0b25lGAUgASgIEiMKG3BhaW50X3RoZV9m",
            "YWNlX3doZW5fZHJhd2luZxgGIAEoCBIuCiZjb3JyZWN0aW9uX2J5X3NjYW5u",
            "ZXJfY29ycmVjdGlvbl92YWx1ZRgHIAEoCBIjChthZGRfYWRkaXRpb25hbF9s",
            "aW5lX2F0X2RyYXcYCCABKAgSfAoMbGluZV9zZWdtZW50GAkgASgLMmQuZmNt",
            "Y29yZS5Mb2FkRmNtRGF0YS5QaWVjZVRhYmxlSGVhZGVyU2VjdGlvbi5QaWVj",
            "ZUhlYWRlclNlY3Rpb24uUGF0aEhlYWRlclNlY3Rpb24uTGluZVNlZ21lbnRT",
            "ZWN0aW9uSAASiAEKEnJoaW5lc3RvbmVfc2VnbWVudBgKIAEoCzJqLmZjbWNv",
            "cmUuTG9hZEZjbURhdGEuUGllY2VUYWJsZUhlYWRlclNlY3Rpb24uUGllY2VI",
            "ZWFkZXJTZWN0aW9uLlBhdGhIZWFkZXJTZWN0aW9uLlJoaW5lU3RvbmVTZWdt",
            "ZW50U2VjdGlvbkgAEhYKDmlzX3BlcmZvcmF0aW5nGAsgASgIEhEKCWlzX2Vt",
            "Ym9zcxgMIAEoCBIPCgdpc19mb2lsGA0gASgIEhgKEGlzX29ubHlfZm9yX2Ry",
            "YXcYDiABKAgaxAIKEkxpbmVTZWdtZW50U2VjdGlvbhIhChlzdGFydF9wb2lu",
            "dF9jb29yZGluYXRlc194GAEgASgFEiEKGXN0YXJ0X3BvaW50X2Nvb3JkaW5h",
            "dGVzX3kYAiABKAUSggEKDG91dGxpbmVfbGlzdBgDIAMoCzJsLmZjbWNvcmUu",
            "TG9hZEZjbURhdGEuUGllY2VUYWJsZUhlYWRlclNlY3Rpb24uUGllY2VIZWFk",
            "ZXJTZWN0aW9uLlBhdGhIZWFkZXJTZWN0aW9uLkxpbmVTZWdtZW50U2VjdGlv",
            "bi5PdXRsaW5lGmMKB091dGxpbmUSDwoHaXNfbGluZRgBIAEoCBIRCglpc19i",
            "ZXppZXIYAiABKAgSNAoObGluZV9vcl9iZXppZXIYAyADKAsyHC5mY21jb3Jl",
            "LlNlZ21lbnRMaW5lT3JCZXppZXIa7AEKGFJoaW5lU3RvbmVTZWdtZW50U2Vj",
            "dGlvbhIRCglhdHRyaWJ1dGUYASABKA0SDQoFY291bnQYAiABKA0SDgoGcmFk",
            "aXVzGAMgASgNEn8KBXBvaW50GAQgAygLMnAuZmNtY29yZS5Mb2FkRmNtRGF0",
            "YS5QaWVjZVRhYmxlSGVhZGVyU2VjdGlvbi5QaWVjZUhlYWRlclNlY3Rpb24u",
            "UGF0aEhlYWRlclNlY3Rpb24uUmhpbmVTdG9uZVNlZ21lbnRTZWN0aW9uLlBv",
            "aW50Gh0KBVBvaW50EgkKAXgYASABKAUSCQoBeRgCIAEoBUIRCg9zZWdtZW50",
            "X3NlY3Rpb25iBnByb3RvMw=="));
      // The empty FileDescriptor array means this descriptor declares no imported proto files to
      // resolve. The top-level info has null type and parser because it stands for the file
      // itself. Each nested entry gives, in order: CLR type, Parser, property names, oneof names,
      // enum types, extensions and nested types. Entries and names are paired positionally with
      // the messages and fields in the bytes. For example, SegmentLineOrBezier's single oneof
      // "Segment" pairs with the properties Line and Bezier. The save-side PathHeaderSection
      // declares oneofs "LineType" and "SegmentSection" plus the CutDrawType enum. The load-side
      // PathHeaderSection declares only "SegmentSection" and no enum.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SegmentLine), global::Fcmcore.SegmentLine.Parser, new[]{ "EndX", "EndY" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SegmentBezier), global::Fcmcore.SegmentBezier.Parser, new[]{ "Control1X", "Control1Y", "Control2X", "Control2Y", "EndX", "EndY" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SegmentLineOrBezier), global::Fcmcore.SegmentLineOrBezier.Parser, new[]{ "Line", "Bezier" }, new[]{ "Segment" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData), global::Fcmcore.SaveFcmData.Parser, new[]{ "FileHeader", "CutDataHeader", "PieceTableHeader" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.FileHeaderSection), global::Fcmcore.SaveFcmData.Types.FileHeaderSection.Parser, new[]{ "FormatIdentifier", "ThumbnailBlockSizeWidth", "ThumbnailBlockSizeHeight", "ThumbnailBytes", "StorageMachineModelId", "SaveMachineVer", "FileType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.CutDataHeaderSection), global::Fcmcore.SaveFcmData.Types.CutDataHeaderSection.Parser, new[]{ "CuttingMatId", "CutAreaWidth", "CutAreaHeight", "AlignMarkNeeded", "AlignFlag", "AlignMarkCount", "AlignMark1X", "AlignMark1Y", "AlignMark2X", "AlignMark2Y", "AlignMark3X", "AlignMark3Y", "AlignMark4X", "AlignMark4Y" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Parser, new[]{ "TotalNumberOfPieceTypes", "PieceHeaderSection" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Parser, new[]{ "Width", "Height", "A11", "A21", "A12", "A22", "A13", "A23", "PathCount", "IsRollFeeder", "PathHeaderSection" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Parser, new[]{ "Line", "Rhinestone", "IsOpen", "CutDrawType", "PaintTheFaceWhenDrawing", "NeedAdjustPosition", "LineSegment", "RhinestoneSegment", "IsPerforating", "IsEmboss", "IsFoil", "IsOnlyForDraw" }, new[]{ "LineType", "SegmentSection" }, new[]{ typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.CutDrawType) }, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.Line), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.Line.Parser, new[]{ "LineCount", "PointCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.Rhinestone), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.Rhinestone.Parser, new[]{ "PointCount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Parser, new[]{ "Closed", "StartPointCoordinatesX", "StartPointCoordinatesY", "OutlineList" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline.Parser, new[]{ "OutlineControlCode", "LineOrBezier" }, null, new[]{ typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline.Types.LineType) }, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection.Parser, new[]{ "Radius", "Point" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection.Types.Point), global::Fcmcore.SaveFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection.Types.Point.Parser, new[]{ "X", "Y" }, null, null, null, null) }) }) }) }) }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData), global::Fcmcore.LoadFcmData.Parser, new[]{ "FileHeader", "CutDataHeader", "PieceTableHeader" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.FileHeaderSection), global::Fcmcore.LoadFcmData.Types.FileHeaderSection.Parser, new[]{ "FormatIdentifier", "FileVersion", "ContentId", "ShortName", "LongName", "AutherName", "Copyright", "ThumbnailBlockSizeWidth", "ThumbnailBlockSizeHeight", "ThumbnailBytes", "StorageMachineModelId", "SaveMachineVer", "FileType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.CutDataHeaderSection), global::Fcmcore.LoadFcmData.Types.CutDataHeaderSection.Parser, new[]{ "CuttingMatId", "CutAreaWidth", "CutAreaHeight", "SeamAllowanceWidth", "AlignMarkNeeded", "AlignFlag", "AlignMarkCount", "AlignMark1X", "AlignMark1Y", "AlignMark2X", "AlignMark2Y", "AlignMark3X", "AlignMark3Y", "AlignMark4X", "AlignMark4Y" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection), global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Parser, new[]{ "PieceHeaderSection" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection), global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Parser, new[]{ "PieceWidthBeforeAffineTransformation", "PieceHeightBeforeAffineTransformation", "AffineTransformationMatrixA11", "AffineTransformationMatrixA21", "AffineTransformationMatrixA12", "AffineTransformationMatrixA22", "AffineTransformationMatrixA13", "AffineTransformationMatrixA23", "ExpansionLimitValue", "ReductionLimitValue", "LabelInfo", "PieceLabel", "LicenseDesign", "SeamAllowance", "ProhibitionOfSeamAllowanceSetting", "NoAspectRatioChangeProhibited", "JudgeByUsingPerfectMaskAtAutoLayout", "TestPattern", "ProhibitionOfEdit", "ProhibitionOfTool", "PathHeaderSection" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection), global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Parser, new[]{ "OpenOrClosePath", "PathToCut", "PathToDraw", "TargetSeamAllowance", "Rhinestone", "PaintTheFaceWhenDrawing", "CorrectionByScannerCorrectionValue", "AddAdditionalLineAtDraw", "LineSegment", "RhinestoneSegment", "IsPerforating", "IsEmboss", "IsFoil", "IsOnlyForDraw" }, new[]{ "SegmentSection" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection), global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Parser, new[]{ "StartPointCoordinatesX", "StartPointCoordinatesY", "OutlineList" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline), global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.LineSegmentSection.Types.Outline.Parser, new[]{ "IsLine", "IsBezier", "LineOrBezier" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection), global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection.Parser, new[]{ "Attribute", "Count", "Radius", "Point" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection.Types.Point), global::Fcmcore.LoadFcmData.Types.PieceTableHeaderSection.Types.PieceHeaderSection.Types.PathHeaderSection.Types.RhineStoneSegmentSection.Types.Point.Parser, new[]{ "X", "Y" }, null, null, null, null) }) }) }) }) }) }));
    }
    #endregion

  }
}

#endregion Designer generated code
