/*
 * Runs the CSV Parser on inline text to check how it treats cells and headers. It covers quoted
 * cells with commas, doubled quotes and line breaks, blank rows, trimmed values, extra columns,
 * first-column dictionary keys and composite keys.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.DataProcessing.CSV;
using Xunit;

namespace MyGym.Tests.Data
{
    public class ParserTests
    {
        private readonly Parser parser = new Parser();

        [Fact]
        public void ObjectsAreFilledFromTheirColumnsWithQuotedCells()
        {
            // Row 1's quoted name holds a comma, a doubled quote and a newline, and TRUE and 0
            // read as booleans. The blank line is skipped and the Unused column does not stop
            // parsing. Row 2's name is trimmed and false and 1 read as booleans.
            var names = parser.ParseStringToObjects<PersonName>(
                "id,Name,Male,Female,Unused\r\n" +
                "1,\"Smith, \"\"Big\"\"\nJ\",TRUE,0,x\r\n" +
                "\r\n" +
                "2, Ann ,false,1,\n");

            Assert.Equal(2, names.Count);
            Assert.Equal("Smith, \"Big\"\nJ", names[0].name);
            Assert.True(names[0].male);
            Assert.False(names[0].female);
            Assert.Equal(2, names[1].id);
            Assert.Equal("Ann", names[1].name);
            Assert.True(names[1].female);
        }

        [Fact]
        public void DictionaryIsKeyedByTheFirstColumnAndFillsMethodColumns()
        {
            // forbucks matches ForBucks whatever its case. Duration takes both 00:01:30 (90
            // seconds) and a bare 45 (seconds). Empty stat cells stay 0.
            var exercises = parser.ParseStringToDictionary<int, Exercise>(
                "id,interruptType,duration,arms,legs,coins\n" +
                "7,forbucks,00:01:30,3,,40\n" +
                "8,None,45,,2,\n");

            Assert.Equal(new[] { 7, 8 }, exercises.Keys.ToArray());
            Assert.Equal(Exercise.InterruptType.ForBucks, exercises[7].interruptType);
            Assert.Equal(TimeSpan.FromSeconds(90), exercises[7].duration);
            Assert.Equal(3, exercises[7].stats.arms);
            Assert.Equal(40, exercises[7].profits.coins);
            Assert.Equal(TimeSpan.FromSeconds(45), exercises[8].duration);
            Assert.Equal(2, exercises[8].stats.legs);
            Assert.Equal(0, exercises[8].stats.arms);
        }

        [Fact]
        public void CompositeKeyIsFilledFromItsOwnColumns()
        {
            // Each row's key comes from its Expand Level and Room Name cells and equals
            // CreateKey(level, name).
            var expands = parser.ParseStringToDictionaryWithCompositeKey<RoomExpandInfo.Key, RoomExpandInfo>(
                "Expand Level,Room Name,Cost,Unlock Level\n" +
                "1,Gym,100,3\n" +
                "2,Gym,250,5\n");

            Assert.Equal(2, expands.Count);
            Assert.Equal(250, expands[RoomExpandInfo.CreateKey(2, "Gym")].cost);
            Assert.Equal(3, expands[RoomExpandInfo.CreateKey(1, "Gym")].unlockLevel);
        }
    }
}
