/*
 * Checks the Functions math helpers on small hand-worked inputs and that empty or null sample
 * lists throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using DAQ.Modules;
using Xunit;

namespace DAQ.Tests
{
    public class FunctionsTests
    {
        [Fact]
        public void RmsOfSamplesAndEmptyInput()
        {
            // (9 + 16) / 2 = 12.5, whose root 3.5355 rounds to 3.54 at two places.
            Assert.Equal(3.54, Functions.CalculateRMS(new List<int> { 3, 4 }), 2);
            Assert.Throws<ArgumentException>(() => Functions.CalculateRMS(null));
            Assert.Throws<ArgumentException>(() => Functions.CalculateRMS(new List<int>()));
        }

        [Fact]
        public void ThdByItsFormulaAndEmptyInput()
        {
            // RMS of 1, -1 is 1; the differences 0 and -2 square to 0 and 4, mean 2: sqrt(2) / 1.
            Assert.Equal(Math.Sqrt(2), Functions.CalculateTHD(new List<int> { 1, -1 }), 10);
            Assert.Throws<ArgumentException>(() => Functions.CalculateTHD(new List<int>()));
        }

        [Fact]
        public void ActivePowerIsMeanSquareAndApparentPowerItsRoot()
        {
            var waveform = new List<double> { 3, -4 };
            // (9 + 16) / 2 = 12.5 is the mean of the squares.
            Assert.Equal(12.5, Functions.CalculateActivePower(waveform), 10);
            Assert.Equal(Math.Sqrt(12.5), Functions.CalculateApparentPower(waveform), 10);
        }

        [Fact]
        public void PowerFactorOfEqualWaveformsIsOneAndEmptyThrows()
        {
            var waveform = new List<int> { 1, 2, 3, -2 };
            // Identical voltage and current waveforms give a power factor of 1.
            Assert.Equal(1, Functions.CalculatePowerFactor(waveform, waveform), 10);
            Assert.Throws<ArgumentException>(() => Functions.CalculatePowerFactor(waveform, new List<int>()));
        }
    }
}
