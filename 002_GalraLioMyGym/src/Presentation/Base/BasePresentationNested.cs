/*
 * Base types for helpers nested under a BasePresenter. The one-parameter form exposes the parent
 * presenter and the shared GUIRoot. The two-parameter form also stores a logic object, and its
 * constructor sets both the logic object and the parent.
 */
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.Presentation.Base
{
    public class BasePresentationNested<TParentPresentationFacade> where TParentPresentationFacade : BasePresenter
    {
        /// <summary>
        /// A mutable struct field, so the GUIRoot found on the first read stays cached here.
        /// </summary>
        private BasePresentationCommon basePresentationCommon;

        public GUIRoot gui => basePresentationCommon.gui;

        public TParentPresentationFacade parent { get; protected set; }
    }
    public class BasePresentationNested<TLogicNested, TParentPresentationFacade> : BasePresentationNested<TParentPresentationFacade> where TLogicNested : GalraLio.MyGym.Logic.FacadesBase.BaseLogicNested where TParentPresentationFacade : BasePresenter
    {
        protected TLogicNested logic;

        public BasePresentationNested(TLogicNested logic, TParentPresentationFacade parentFacade)
        {
            this.logic = logic;
            parent = parentFacade;
        }
    }
}
