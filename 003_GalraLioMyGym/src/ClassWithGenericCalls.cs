/*
 * Creates a Parser and calls its generic ParseJson once for each of seven career config types,
 * always passing an empty string and discarding every result.
 */
using GalraLio.MyGym.DataProcessing.CSV;
using GalraLio.MyGym.Modules.Career.Config;

public class ClassWithGenericCalls {

    public void ParserCalls() {
        var parser = new Parser();
        
        parser.ParseJson<GeneralCareerConfig>("");
        parser.ParseJson<CareerNamesConfig>("");
        parser.ParseJson<CareerEnergyConfig>("");
        parser.ParseJson<CareerStatsConfig>("");
        parser.ParseJson<CareerEquipConfigList>("");
        parser.ParseJson<CareerEventConfigList>("");
        parser.ParseJson<CareerSkipsConfig>("");

    }
}
