namespace GalraLio.MyGym.Logic.FacadesBase
{
    /// <summary>
    /// A logic component (a facade of game rules).
    /// </summary>
    public interface ILogic
    {
    }

    /// <summary>
    /// A logic facade paired with one presenter: the presenter hands itself over when it starts
    /// and tells the logic when it is destroyed.
    /// </summary>
    public interface ILogic<TLogic, TPresenter> : ILogic
    {
        void Prepare(TPresenter presenter);
        void OnPresenterDestroyed(TPresenter presenter);
    }

    /// <summary>
    /// A presenter paired with one logic facade, which subscribes it on start and unsubscribes it
    /// on clean-up.
    /// </summary>
    public interface IPresenter<TLogic, TPresenter>
    {
        void Subscribe(TLogic logic);
        void Unsubscribe(TLogic logic);
    }
}
