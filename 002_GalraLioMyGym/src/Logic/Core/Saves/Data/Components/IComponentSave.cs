namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    /// <summary>
    /// One part of the save; the class's SaveComponent name is its key in the save's JSON.
    /// </summary>
    public interface IComponentSave
    {
    }
}
