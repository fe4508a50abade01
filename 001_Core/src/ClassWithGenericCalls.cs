/// <summary>
/// Creates a CSV Parser inside ParserCalls and keeps no reference or other state.
/// </summary>
public class ClassWithGenericCalls
{
	public ClassWithGenericCalls()
	{
	}

	public void ParserCalls()
	{
		GalraLio.MyGym.DataProcessing.CSV.Parser p = new GalraLio.MyGym.DataProcessing.CSV.Parser();
	}
}
