using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DataProcessorTests
    {
        static DataProcessor NewProcessor()
        {
            return new GameObject("DataProcessor").AddComponent<DataProcessor>();
        }

        [Fact]
        public void XrayLineGivesTimeAndBothFluxes()
        {
            bool ok = NewProcessor().ProcessXrayData("2019 03 08  1437   58550  52620   1.23e-08   4.56e-07\r",
                out DateTime utc, out double shortX, out double longX);
            Assert.True(ok);
            Assert.Equal(new DateTime(2019, 3, 8, 14, 37, 0, DateTimeKind.Utc), utc);
            Assert.Equal(1.23e-08, shortX);
            Assert.Equal(4.56e-07, longX);
        }

        [Fact]
        public void MissingValueAndHeaderLinesGiveMinusOneHundredThousand()
        {
            DataProcessor dp = NewProcessor();
            Assert.True(dp.ProcessXrayData("2019 03 08  0001   58550     60  -1.00e+05   2.00e-07", out DateTime utc, out double shortX, out double longX));
            Assert.Equal(new DateTime(2019, 3, 8, 0, 1, 0), utc);
            Assert.Equal(-100000, shortX);
            Assert.Equal(2.00e-07, longX);
            Assert.False(dp.ProcessXrayData("# Units: W/m2", out utc, out shortX, out longX));
            Assert.Equal(-100000, longX);
        }
    }
}
