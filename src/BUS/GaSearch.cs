/*
 * Each individual is a string of '0'/'1' per input column plus three real powers. The population
 * is drawn at random and scored by cross-validation. Then it is bred for MaxIteration generations,
 * with the best individual kept unchanged in slot 0 and the rest made by tournament selection,
 * uniform crossover and mutation. One line per generation goes to gaSearchFile. The ref outputs
 * change only when the search beats the minError passed in, so repeated calls keep the best result
 * found.
 */
using System;
using System.IO;
using SVM;
using DTO;
using DAO;

namespace BUS
{
    // Genetic search over a feature mask and the powers of two of C, gamma and epsilon. Fitness is
    // the 5-fold cross-validation MSE of the SVR on the masked columns.
    public static class GaSearch
    {
        /// <summary>
        /// selectedFeatures and svrParam keep their values unless bestError ends below minError on
        /// entry.
        /// </summary>
        public static void Search(ProcessedDataDTO data, string gaSearchFile, ref int[] selectedFeatures,
            ref Parameter svrParam, ref double minError)
        {
            // The column count is taken from the first row, so data needs at least one sample.
            int numFeature = data.Inputs[0].Length;
            int size = ProgramInfo.PopulationSize;
            double[] minPower = { ProgramInfo.MinCPower, ProgramInfo.MinGPower, ProgramInfo.MinEPower };
            double[] maxPower = { ProgramInfo.MaxCPower, ProgramInfo.MaxGPower, ProgramInfo.MaxEPower };
            // One gene in this many mutates: every mask bit and every power is a gene.
            double mutationRate = 1.0 / (numFeature + 3);

            // With three columns, each gene changes with chance 1/(3+3) = 1/6. When
            // FeatureSelection is off, every mask bit starts as '1' and only the powers mutate.
            string[] masks = new string[size];
            double[][] powers = new double[size][];
            for (int i = 0; i < size; i++)
            {
                char[] mask = new char[numFeature];
                for (int j = 0; j < numFeature; j++)
                    mask[j] = !ProgramInfo.FeatureSelection || Random.Shared.Next(2) == 1 ? '1' : '0';
                masks[i] = Repair(mask);

                // Powers are real and uniform in [min, max), so unlike the grid search they need
                // not be integers. For example, C's power in [2, 3) gives C in [4, 8).
                powers[i] = new double[3];
                for (int k = 0; k < 3; k++)
                    powers[i][k] = minPower[k] + Random.Shared.NextDouble() * (maxPower[k] - minPower[k]);
            }

            string bestMask = null;
            double[] bestPowers = null;
            // If MaxIteration is 0, nothing is scored, bestError stays at double.MaxValue, and the
            // best mask and powers stay null.
            double bestError = double.MaxValue;
            double[] errors = new double[size];

            StreamWriter writer = new StreamWriter(gaSearchFile);
            for (int generation = 0; generation < ProgramInfo.MaxIteration; generation++)
            {
                for (int i = 0; i < size; i++)
                {
                    // After the first generation, index 0 holds the best so far, whose error is known.
                    if (generation > 0 && i == 0)
                    {
                        // The elite's error is copied instead of rerun, which saves one 5-fold
                        // cross-validation per generation.
                        errors[0] = bestError;
                        continue;
                    }
                    Problem problem = Procedures.ConvertToSvmProb(data, DataHandlerBUS.Convert2SelectedFeatures(masks[i]));
                    errors[i] = Training.PerformCrossValidation(problem, ToParameter(powers[i]), 5);
                    // The comparison is strict, so on a tie the earlier individual stays best.
                    if (errors[i] < bestError)
                    {
                        bestError = errors[i];
                        bestMask = masks[i];
                        bestPowers = powers[i];
                    }
                }

                Parameter best = ToParameter(bestPowers);
                // The columns are generation, best error, C, gamma, epsilon and mask.
                writer.WriteLine(generation + " " + bestError + " " + best.C + " " + best.Gamma + " " + best.P + " " + bestMask);

                // The best so far goes on unchanged; the rest are children of two tournament winners,
                // taking each gene from either parent, then mutated.
                string[] nextMasks = new string[size];
                double[][] nextPowers = new double[size][];
                // The elite's powers array is shared, not copied, but children always get new
                // arrays, so it is never written.
                nextMasks[0] = bestMask;
                nextPowers[0] = bestPowers;
                for (int i = 1; i < size; i++)
                {
                    // The two winners may be the same index, in which case the child is a mutated
                    // copy of that parent.
                    int a = Select(errors), b = Select(errors);

                    char[] mask = new char[numFeature];
                    for (int j = 0; j < numFeature; j++)
                    {
                        // Each bit comes from either parent with equal chance.
                        mask[j] = (Random.Shared.Next(2) == 0 ? masks[a] : masks[b])[j];
                        if (ProgramInfo.FeatureSelection && Random.Shared.NextDouble() < mutationRate)
                            mask[j] = mask[j] == '1' ? '0' : '1';
                    }
                    nextMasks[i] = Repair(mask);

                    nextPowers[i] = new double[3];
                    for (int k = 0; k < 3; k++)
                    {
                        // Mutation redraws the power anywhere in its range instead of nudging it.
                        nextPowers[i][k] = (Random.Shared.Next(2) == 0 ? powers[a] : powers[b])[k];
                        if (Random.Shared.NextDouble() < mutationRate)
                            nextPowers[i][k] = minPower[k] + Random.Shared.NextDouble() * (maxPower[k] - minPower[k]);
                    }
                }
                // errors now belongs to the old population, but the next generation rewrites every
                // slot before Select reads it.
                masks = nextMasks;
                powers = nextPowers;
            }
            writer.Close();

            if (bestError < minError)
            {
                minError = bestError;
                selectedFeatures = DataHandlerBUS.Convert2SelectedFeatures(bestMask);
                svrParam = ToParameter(bestPowers);
            }
        }

        /// <summary>
        /// Each power is an exponent of two. For example, (2.5, 0, -3) gives C ≈ 5.66, gamma 1 and
        /// epsilon 0.125.
        /// </summary>
        private static Parameter ToParameter(double[] powers)
        {
            Parameter param = new Parameter();
            param.C = Math.Pow(2, powers[0]);
            param.Gamma = Math.Pow(2, powers[1]);
            param.P = Math.Pow(2, powers[2]);

            return param;
        }

        // The lower error of two random individuals.
        private static int Select(double[] errors)
        {
            // The draws are with replacement, and on equal errors b wins.
            int a = Random.Shared.Next(errors.Length), b = Random.Shared.Next(errors.Length);

            return errors[a] < errors[b] ? a : b;
        }

        // A mask selects at least one column.
        private static string Repair(char[] mask)
        {
            // Repair changes the array passed in, then returns it as a string.
            if (Array.IndexOf(mask, '1') < 0)
                mask[Random.Shared.Next(mask.Length)] = '1';

            return new string(mask);
        }
    }
}
