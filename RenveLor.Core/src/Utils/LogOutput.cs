/*
 * Appends timestamped diagnostic entries to a per-session log file, filtered by a bit mask of
 * output types. Construction starts a background task that loads the mask from a settings file
 * beside the logs, or writes the current mask there when none can be read, and then creates the
 * log file with a date, platform and user header. WriteAsync waits for that task while it runs and
 * drops entries whose type bit is off. Under a single-slot semaphore it recreates the file if it
 * is missing and appends a block with caller, message, time and dumps of any passed objects.
 * Folder, settings file name and JSON rendering are virtual, so subclasses can change them.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Threading;

using RenveLor.Core.Services;
using RenveLor.Core.Models;

namespace RenveLor.Core.Utils
{
	public class LogOutput
	{
		/// <summary>
		/// Shared instance returned by GetInstance.
		/// </summary>
		protected static LogOutput logOutput;
		private string logFilePath;
		/// <summary>
		/// Background job started by the constructor that runs UpdateOutputFlag and then
		/// CreateLogFile; WriteAsync awaits it, so no entry is filtered by the default mask or
		/// written before the file path is known.
		/// </summary>
		protected Task InitializeTask;
		/// <summary>
		/// Initial count 1, so only one WriteAsync at a time can check, recreate and append to the
		/// file.
		/// </summary>
		SemaphoreSlim sem = new SemaphoreSlim (1);

		private SystemInfo systemInfo;

		/// <summary>
		/// ログファイルのパスを取得します
		/// </summary>
		/// <value>The log file path.</value>
		public string LogFilePath {
			get {
				return logFilePath;
			}
		}

		/// <summary>
		/// Bits combined into OutputFlag; a write passes only if its type shares a bit with the
		/// mask, e.g. mask 0x0A (Critical and Debug) lets Debug through but not Analysis (0x04).
		/// </summary>
		public const uint TypeMethodTrace = 0x00000001;
		public const uint TypeDebug = 0x00000002;
		public const uint TypeAnalysis = 0x00000004;
		public const uint TypeCritical = 0x00000008;

		public enum Event
		{
			None = 0, Start = 1, End = 2, Callback = 3, Exception = 4, Error = 5
		};

		/// <summary>
		/// Mask of enabled output types; it starts as TypeCritical and is replaced by
		/// UpdateOutputFlag once a settings file is read.
		/// </summary>
		public virtual uint OutputFlag {
			get;
			set;
		}

		#region constructors

		protected LogOutput(SystemInfo sysInfo = null)
		{
			// LogOutput of instance always needs to be created for crash.
			OutputFlag = TypeCritical;
            
			// Without an explicit SystemInfo it asks the environment service resolved through CDI;
			// this runs before the background task starts, so the header data is fixed at
			// construction.
			systemInfo = sysInfo ?? CDI.Resolve<IApplicationEnvironmentService>().GetSystemInfo();
            
			try {
				// Flags load before the file is created, and both run off the calling thread, so
				// the constructor returns at once.
				InitializeTask = Task.Run (async () => {
					await UpdateOutputFlag ();
					await CreateLogFile ();
				});
			} catch (Exception e) {
                //no code care callback exception.
			}
		}

		/// <summary>
		/// ログファイルを新規作成する
		/// </summary>
		private async Task CreateLogFile ()
		{
			var now = DateTime.Now;
			// One file per session, named by a 14-digit local timestamp to the second.
			var filename = now.ToString ("yyyyMMddHHmmss") + ".log";

			string logFolderPath = await GetLogFolderPath ();

			if (!Directory.Exists (logFolderPath)) {
				Directory.CreateDirectory (logFolderPath);
			}

			logFilePath = Path.Combine (logFolderPath, filename);

			var sb = new StringBuilder ();

			sb.AppendLine ("[DateTime]");
			sb.AppendLine (now.ToString ("r"));
			sb.AppendLine ("[PlatformInfo]");
			// Append rather than AppendLine, because each info ToString already ends every line
			// with a newline.
			sb.Append (systemInfo.PlatformInfo.ToString ());
			sb.AppendLine ("[UserInfo]");
			sb.Append (systemInfo.UserInfo.ToString ());

			// WriteAllTextAsync replaces any existing file, so the file starts with only the
			// header.
			await File.WriteAllTextAsync (logFilePath, sb.ToString (), CancellationToken.None).ConfigureAwait (false);
		}

		[DataContract]
		public class LogOutputSettings
		{
			[DataMember]
			public bool METHODTRACE {
				get;
				set;
			}

			[DataMember]
			public bool DEBUG {
				get;
				set;
			}

			[DataMember]
			public bool CRITICAL {
				get;
				set;
			}

			[DataMember]
			public bool ANALYSIS {
				get;
				set;
			}
		}

		/// <summary>
		/// Rebuilds OutputFlag from the switches in the settings file. Any read failure counts as a
		/// missing file, and the current mask is then written out, so with defaults the new file
		/// has only CRITICAL set.
		/// </summary>
		private async Task UpdateOutputFlag ()
		{
			var filename = await GetSettingFileName ();

			LogOutputSettings settings = null;

			try {
				settings = await XmlSerializeUtil.DeserializeAsync<LogOutputSettings> (filename);
			} catch {
			}

			if (settings != null) {
				// Clears the default, so only switches set in the file stay on; a file with all
				// switches false disables every type.
				OutputFlag = 0;
				if (settings.ANALYSIS) {
					OutputFlag |= TypeAnalysis;
				}
				if (settings.CRITICAL) {
					OutputFlag |= TypeCritical;
				}
				if (settings.DEBUG) {
					OutputFlag |= TypeDebug;
				}
				if (settings.METHODTRACE) {
					OutputFlag |= TypeMethodTrace;
				}
			} else {
				settings = new LogOutputSettings ();

				if ((OutputFlag & TypeAnalysis) != 0)
					settings.ANALYSIS = true;
				if ((OutputFlag & TypeCritical) != 0)
					settings.CRITICAL = true;
				if ((OutputFlag & TypeDebug) != 0)
					settings.DEBUG = true;
				if ((OutputFlag & TypeMethodTrace) != 0)
					settings.METHODTRACE = true;

				await XmlSerializeUtil.SerializeAsync<LogOutputSettings> (filename, settings).ConfigureAwait (false);
			}
		}

		protected virtual async Task<string> GetSettingFileName ()
		{
			var logFolderPath = await GetLogFolderPath ().ConfigureAwait (false);

			if (!Directory.Exists (logFolderPath)) {
				Directory.CreateDirectory (logFolderPath);
			}

			// Named after the runtime type, e.g. LogOutput.dat, so each subclass keeps its own
			// switches.
			var filename = $"{GetType ().Name}.dat";

			return Path.Combine (logFolderPath, filename);
		}
		#endregion
		#region  public interfaces

		/// <summary>
		/// ログインスタンスを取得する
		/// </summary>
		/// <returns>The instance.</returns>
		public static LogOutput GetInstance ()
		{
			// Creates the base LogOutput on the first call and reuses it afterwards.
			return logOutput ?? (logOutput = new LogOutput ());
		}

        /// <summary>
        /// 関数の引数をObject配列に包含する
        /// </summary>
        /// <param name="args">Arguments.</param>
        public static object[] ObjectContainer (params object[] args)
		{
			// Returns the params array as given, so callers can build the objects argument of
			// WriteAsync inline.
			return args;
		}

		/// <summary>
		/// ログファイルにメッセージを出力する
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="type">Type.</param>
		/// <param name="objects">Objects.</param>
		/// <param name="callerFilePath">File path.</param>
		/// <param name="callerMethod">Caller memeber name.</param>
		/// <param name="callerLineNumber">Caller line number.</param>
		public async Task WriteAsync (LogOutput.Event logEvent, string message, uint type, object[] objects = null, string category = "", string action = "", string label = "", int mainValue = 0, int subValue = 0, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerMethod = "", [CallerLineNumber] int callerLineNumber = 0)
		{
			// Fast path once initialization is done: an entry whose type has no bit in OutputFlag
			// returns without touching the semaphore.
			if (InitializeTask != null && InitializeTask.IsCompleted && (OutputFlag & type) == 0) {
				return;
			}

			var acquired = false;

			try {

				// During initialization the mask may still be the default, so wait for it and then
				// test again.
				if (InitializeTask != null && !InitializeTask.IsCompleted) {
					await InitializeTask.ConfigureAwait (false);
				}

				if ((OutputFlag & type) == 0)
					return;

				await sem.WaitAsync ();
				// Set only after the wait succeeds, so finally releases only a slot this call
				// holds.
				acquired = true;

				// Recreates the file with a new header when it has been removed or was never
				// created; File.Exists also returns false for a null path.
				if (!File.Exists (logFilePath)) {
					await CreateLogFile ().ConfigureAwait (false);
				}
                
				var LogString = new StringBuilder ();

				LogString.AppendLine (GetSeparator ('*'));

				LogString.AppendLine ($"Caller File: {Path.GetFileName (callerFilePath)} l.{callerLineNumber}");
				LogString.AppendLine ($"Method: {callerMethod}");


				if (logEvent != LogOutput.Event.None) {
					LogString.AppendLine ($"Event: {logEvent.ToString ()}");
				}

				LogString.AppendLine ($"Message: {message}");
				// x4 pads to four hex digits, e.g. TypeCritical prints as 0x0008.
				LogString.AppendLine ($"OutputTypeFlag: 0x{type.ToString ("x4")}");
				// Only an exact TypeAnalysis write adds the analytics fields; a combined type such
				// as 0x0C does not.
				if (type == TypeAnalysis) {
					LogString.AppendLine ($"Category: {category}");
					LogString.AppendLine ($"Action: {action}");
					LogString.AppendLine ($"Label: {label}");
					LogString.AppendLine ($"MainValue: {mainValue}");
					LogString.AppendLine ($"SubValue: {subValue}");
				}

				LogString.AppendLine ($"Time: {DateTime.Now.ToString ()}");

				// Each object gets an 80-character '=' line, its class name, a JSON dump and its
				// ToString split by a 76-character '-' line; a final '=' line closes the list.
				if (objects != null) {
					foreach (var obj in objects) {
						LogString.AppendLine (GetSeparator ('='));

						var lst = new StringBuilder ();

						if (obj != null) {
							lst.AppendLine ($"    [ClassName: {obj.GetType ().Name}]");

							lst.AppendLine ("JSON");
							try {
								lst.AppendLine (SerializeObjectToJson (obj));
								lst.AppendLine (GetSeparator ('-', 76));
								lst.AppendLine ("ToString()");
								lst.Append (obj.ToString ());
							} catch (Exception) {
								// When JSON serialization throws, only ToString is written: one
								// trailing character is dropped if it is "\n" or a one-character
								// newline, then "\n" becomes Environment.NewLine and "\r\r"
								// collapses, so on Windows "\r\n" becomes "\r\r\n" and then "\r\n"
								// again.
								lst.AppendLine ("This object may include Protocol Buffers object.");
								lst.AppendLine (GetSeparator ('-', 76));
								lst.AppendLine ("ToString()");
								var _lst = obj.ToString ();
								if (!string.IsNullOrEmpty (_lst)) {
									if (_lst.Length > 0) {
										var sub = _lst.Substring (_lst.Length - 1, 1);
										if (sub == "\n" || sub == Environment.NewLine) {
											_lst = _lst.Remove (_lst.Length - 1);
										}
									}
									lst.Append (_lst.Replace ("\n", Environment.NewLine).Replace ("\r\r", "\r"));
								}
							}
						} else {
							lst.AppendLine ("    Null object is passed");
						}
						// Indents every line after the first by four spaces, so the dump sits
						// under its separator.
						lst.Replace (Environment.NewLine, Environment.NewLine + "    ");
						LogString.AppendLine (lst.ToString ());
					}
					LogString.AppendLine (GetSeparator ('='));
				}

				// Any exception from the steps above ends the write silently; the entry is lost
				// and the caller sees no error.
				await WriteLog (LogString.ToString ()).ConfigureAwait (false);
			} catch (Exception e) {
				// no code as intended.
			} finally {
				if (acquired) {
					sem.Release ();
				}
			}
		}

		#endregion

		#region private methodes

		/// <summary>
		/// ログファイルへの書き込み
		/// </summary>
		/// <param name="str">String.</param>
		async Task WriteLog (string str)
		{
			await File.AppendAllTextAsync (logFilePath, str, CancellationToken.None).ConfigureAwait (false);                
		}

		string GetSeparator (char ch, int count = 80)
		{
			return new string (ch, count);
		}

		protected virtual async Task<string> GetLogFolderPath ()
		{
            // Logs subfolder of the environment's setting file path, wrapped in Task.FromResult so
            // overrides may do real async work.
            return await Task.FromResult (Path.Combine (CDI.Resolve<IApplicationEnvironmentService>().GetSettingFilePath (), "Logs"));
        }

		protected virtual string SerializeObjectToJson (object obj)
		{
			// Indented Newtonsoft JSON; a throw here sends WriteAsync to its ToString-only branch.
			return JsonConvert.SerializeObject (obj, Formatting.Indented);
		}
        #endregion
	}
}
