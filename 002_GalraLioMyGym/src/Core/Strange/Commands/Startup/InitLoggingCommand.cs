/*
 * Installs a plain UnityLogger as DebugLoggerAccess.Logger and logs a confirmation through it. The
 * nested UnityLoggerWithFabric extends UnityLogger. Each message goes to Unity and is then sent to
 * Crashlytics with an Info, Warn or Error prefix and the saved ClientId masked.
 */
using System;
using strange.extensions.command.impl;
using GalraLio.MyGym.Logic.Core.Saves;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
	public class InitLoggingCommand : Command
	{
		[Inject]
		public LocallySavedData LocallySavedData { get; set; }

		public override void Execute()
		{
			DebugLoggerAccess.Logger = new UnityLogger();
			Debug.Log("Logging set up.");
		}
		
		class UnityLoggerWithFabric : UnityLogger
		{
			LocallySavedData lsd { get; set; }

			public UnityLoggerWithFabric(LocallySavedData lsd)
			{
				this.lsd = lsd;
			}
		
			public override void Log(object message)
			{
				base.Log(message);
				Fabric.Crashlytics.Crashlytics.Log("Info: " + RemoveSecrets(message));
			}

			public override void LogFormat(string format, params object[] args)
			{
				base.LogFormat(format, args);
				// The format is applied before masking, so a ClientId passed among the args is
				// masked as well.
				Fabric.Crashlytics.Crashlytics.Log("Info: " + RemoveSecrets(string.Format(format, args)));
			}

			public override void LogWarningFormat(string format, params object[] args)
			{
				base.LogWarningFormat(format, args);
				Fabric.Crashlytics.Crashlytics.Log("Warn: " + RemoveSecrets(string.Format(format, args)));
			}

			public override void LogWarning(object message)
			{
				base.LogWarning(message);
				Fabric.Crashlytics.Crashlytics.Log("Warn: " + RemoveSecrets(message));
			}

			public override void LogError(object message)
			{
				base.LogError(message);
				Fabric.Crashlytics.Crashlytics.Log("Error: " + RemoveSecrets(message));
			}

			public override void LogErrorFormat(string format, params object[] args)
			{
				base.LogErrorFormat(format, args);
				Fabric.Crashlytics.Crashlytics.Log("Error: " + RemoveSecrets(string.Format(format, args)));
			}

			/// <summary>
			/// Returns null for a null message. Otherwise it returns the message text with each
			/// occurrence of the ClientId replaced, e.g. ClientId "abc" turns "user abc" into "user
			/// *******". A missing LocallySavedData or ClientId leaves the text unchanged.
			/// </summary>
			private String RemoveSecrets(object message)
			{
				if (message == null) return null;
				String rez = message.ToString();
				if (lsd?.ClientId != null)
					rez = rez.Replace(lsd.ClientId, "*******");
				return rez;
			}
		}
		
	}
}
