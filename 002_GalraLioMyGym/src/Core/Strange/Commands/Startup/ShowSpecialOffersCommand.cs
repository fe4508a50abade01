/*
 * During startup, shows the special offers window when the game is in main mode, an offer is
 * available and local no-promo mode is off. It hides the splash, fetches pending offers and keeps
 * the sequence retained until a window closes.
 */
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Startup
{
  public class ShowSpecialOffersCommand : Command
  {
    [Inject]
    public Logic.Core.Game Game { get; set; }

    [Inject]
    public IOffersProvider SpecialOffers { get; set; }

    [Inject]
    public Signals.WindowRequestSignal WindowRequest { get; set; }

    [Inject]
    public ISplash Splash { get; set; }

    /// <summary>
    /// Kept so the close handler can unsubscribe from the same windows object it subscribed to.
    /// </summary>
    private GUIRoot gui;

    public override void Execute()
    {
      if (!Game.IsInMainMode || !SpecialOffers.AnyAvailable || LocalDebugData.NoPromoMode)
        return;

      Retain();

      Splash.Hide();
      SpecialOffers.FetchPendingOffers();

      gui = Object.FindObjectOfType<GUIRoot>();
      gui.windows.OnWindowCloseEvent += OnWindowClosed;
      WindowRequest.Dispatch(new SpecialOffers());
    }

    /// <summary>
    /// Any window closing triggers this handler, whatever its type. It unsubscribes first, so
    /// Release runs only once.
    /// </summary>
    private void OnWindowClosed(WindowType type)
    {
      gui.windows.OnWindowCloseEvent -= OnWindowClosed;
      Release();
    }
  }
}
