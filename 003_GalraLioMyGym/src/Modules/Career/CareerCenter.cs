/*
 * Decides whether career mode is open to the player and exposes the configured career events as
 * CareerEvent wrappers that share the injected persona manager.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Player;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Modules.Career.Config;
using GalraLio.MyGym.Modules.Career.Events;
using GalraLio.MyGym.Persons;

namespace GalraLio.MyGym.Modules.Career
{
    public class CareerCenter : 
        LogicComponent, 
        ICareerCenter,
        ICareerEventProvider
    {
        [Inject, UsedImplicitly] public IPersonaSpawner PersonaSpawner { get; set; }
        [Inject, UsedImplicitly] public CareerConfig CareerConfig { get; set; }
        [Inject, UsedImplicitly] public IPersonaManager PersonaManager { get; set; }
        [Inject, UsedImplicitly] public IPlayerProfileManager PlayerProfile { get; set; }

        /// <summary>
        /// Example: with LevelToStart 10, career opens at player level 10 and stays open above it.
        /// </summary>
        public bool IsCareerAvailable => PlayerProfile.level >= CareerConfig.General.LevelToStart;

        /// <summary>
        /// Builds new wrappers on every access and includes every configured event, whether or not
        /// it is available.
        /// </summary>
        public List<CareerEvent> AvailableEvents => CareerConfig.Events.Items.Select(config => new CareerEvent(config, PersonaManager)).ToList();
    }
}
