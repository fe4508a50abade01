/*
 * Applies startup engine settings. It sets whether Unity assertions throw, from CoreDebugHacks,
 * and the async texture upload time slice, from the injected AppSettings data.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using UnityEngine.Assertions;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
    public class CheckForCorrectStartCommand : Command
    {
        [Inject]
        public QuitFromApp QuitFromApp
        {
            get;
            set;
        }

        [Inject]
        public AppSettings AppSettings
        {
            get;
            set;
        }

        public override void Execute()
        {
            Assert.raiseExceptions = CoreDebugHacks.assertRaisesException;

            QualitySettings.asyncUploadTimeSlice = AppSettings.Data.AsyncUploadTimeSliceStartup;
        }
    }
}
