/*
 * A juice bar room whose visitor demand comes from the juice bar's client counts rather than from
 * style capacity. Spawn adds a juicer.
 */
using System;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.JuiceBar.Facade;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    public class JuiceBarRoom : global::GalraLio.MyGym.Logic.Rooms.Room
    {
	    [Inject]
	    public LogicJuiceBar LogicJuiceBar { get; set; }

	    public JuiceBarRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
	    {
	    }

	    public override bool NeedsPersonAutoFillUp()
	    {
		    var info = SetupData;
		    if (info.autoFillUpRoomLimit <= 0)
			    return false;

		    // Auto fill-up counts current clients, while NeedsPerson counts entered clients. Both
		    // are capped by the maximum client count.
		    return LogicJuiceBar.GetCurrentClientsCount() < Math.Min(info.autoFillUpRoomLimit, LogicJuiceBar.GetMaxClientsCount() );
	    }

	    public override bool NeedsPerson()
	    {
		    return LogicJuiceBar.GetEnteredClientsCount() < LogicJuiceBar.GetMaxClientsCount();
	    }

	    public override void Spawn(global::GalraLio.MyGym.Logic.Persons.Person.EntranceMode mode)
	    {
		    PersonManager.CreateJuicer(RoomType.JuiceBar, mode, null);
	    }
    }
}
