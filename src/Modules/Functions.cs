using System;
using System.Collections.Generic;
using System.Linq;

namespace DAQ.Modules
{
    class Functions
    {
        /// <summary>
        /// Returns the root of the mean of squared samples; a null or empty list throws
        /// ArgumentException. For samples 3 and 4 the mean square is 12.5 and the result is about
        /// 3.54.
        /// </summary>
        public static double CalculateRMS(List<int> values)
        {
            if (values == null || values.Count == 0)
            {
                throw new ArgumentException("The list of values is empty or null.");
            }

            // Convert the integer values to double and then square them
            List<double> squaredValues = values.Select(x => (double)x * x).ToList();

            // Calculate the mean of the squared values
            double meanSquare = squaredValues.Average();

            // Calculate the square root of the mean square value
            double rms = Math.Sqrt(meanSquare);

            return rms;
        }

        /// <summary>
        /// Throws on a null or empty list. When every sample is zero the RMS is zero and the final
        /// division gives NaN.
        /// </summary>
        public static double CalculateTHD(List<int> signal)
        {
            if (signal == null || signal.Count == 0)
            {
                throw new ArgumentException("The list of signal values is empty or null.");
            }
            List<double> new_signal = signal.Select(x => (double)x).ToList();
            // Calculate the RMS value of the signal
            double rmsSignal = Math.Sqrt(new_signal.Select(x => x * x).Average());


            // Calculate the difference between each sample and the RMS value
            List<double> squaredDifferences = new_signal.Select(x => x - rmsSignal).Select(x => x * x).ToList();

            // THD
            double thd = Math.Sqrt(squaredDifferences.Average()) / rmsSignal;

            return  thd;
        }
        /// <summary>
        /// Returns the mean of squared samples, with no square root. An empty list divides zero by
        /// zero and gives NaN; a null list throws.
        /// </summary>
        public static double CalculateActivePower(List<double> waveform)
        {
            double activePower = 0;

            foreach (double sample in waveform)
            {
                activePower += sample * sample;
            }
            activePower /= waveform.Count;

            return activePower;
        }

        /// <summary>
        /// Returns the root of the mean square, which is the same as CalculateRMS but takes double
        /// samples. An empty list gives NaN.
        /// </summary>
        public static double CalculateApparentPower(List<double> waveform)
        {
            double apparentPower = 0;

            foreach (double sample in waveform)
            {
                apparentPower += sample * sample;
            }
            apparentPower = Math.Sqrt(apparentPower / waveform.Count);

            return apparentPower;
        }
        /// <summary>
        /// Both lists must be non-null and non-empty. Zip stops at the shorter list, so extra
        /// samples in the longer one are ignored.
        /// </summary>
        public static double CalculatePowerFactor(List<int> waveform1, List<int> waveform2)
        {
            if (waveform1 == null || waveform2 == null || waveform1.Count == 0 || waveform2.Count == 0)
            {
                throw new ArgumentException("The input waveforms are empty or null.");
            }

            // Convert the integer values to double
            List<double> sp = waveform1.Select(x => (double)x).ToList();
            List<double> sq = waveform2.Select(x => (double)x).ToList();

            // Calculate the RMS values for waveform1 and waveform2
            double rmsP = Math.Sqrt(sp.Select(x => x * x).Average());
            double rmsQ = Math.Sqrt(sq.Select(x => x * x).Average());


            // Calculate the cross-correlation between waveform1 and waveform2, the mean of the
            // sample products like the two RMS values
            double crossCorrelation = sp.Zip(sq, (x1, x2) => x1 * x2).Average();


            // Calculate the power factor
            double powerFactor = crossCorrelation / (rmsP * rmsQ);
            // When either waveform is all zeros, the divisor is zero and the result is NaN or
            // infinite.
            return  powerFactor;
        }

    }
}
