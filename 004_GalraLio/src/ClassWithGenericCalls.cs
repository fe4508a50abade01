/*
 * Makes one generic parse call on an empty string with the costume config type and discards the
 * result.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using GallaLin.MyGym.Persons.Config;


public class ClassWithGenericCalls
{
	public void ParserCalls()
	{
		var parser = new Parser();
		parser.ParseStringToObjects<PersonsConfig.CostumeConfig>("");
	}
}
