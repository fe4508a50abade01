using System.IO;
using LumenWorks.Framework.IO.Csv;
using Xunit;

namespace MyGym.Tests.Libs2
{
    public class CsvReaderTests
    {
        [Fact]
        public void QuotedFieldsKeepCommasDoubledQuotesAndLineBreaks()
        {
            var text = "id,English,German\r\nhello,\"Hello, \"\"friend\"\"\",\"Hallo,\nFreund\"\r\nbye,Bye,\n";
            using (var csv = new CsvReader(new StringReader(text), true))
            {
                Assert.Equal(new[] { "id", "English", "German" }, csv.GetFieldHeaders());
                Assert.True(csv.ReadNextRecord());
                Assert.Equal("hello", csv[0]);
                Assert.Equal("Hello, \"friend\"", csv["English"]);
                Assert.Equal("Hallo,\nFreund", csv[2]);
                Assert.True(csv.ReadNextRecord());
                Assert.Equal("Bye", csv[1]);
                Assert.Equal("", csv[2]);
                Assert.False(csv.ReadNextRecord());
            }
        }
    }
}
