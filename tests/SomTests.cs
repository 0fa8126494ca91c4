/*
 * Checks the self-organizing map tree that splits inputs into clusters, and the hybrid model that
 * picks an expert for each cluster. The data comes from TestData.Make with twoGroups, so even and
 * odd samples fall in far-apart boxes and a good split must keep them apart.
 */
using System.IO;
using System.Linq;
using BUS;
using DTO;
using Xunit;

namespace StockForecast.Tests
{
    public class SomTests : TempFolderTest
    {
        [Fact]
        public void SomTreeSeparatesTwoGroupsSavesAndLoads()
        {
            ProcessedDataDTO data = TestData.Make(140, 3, twoGroups: true);
            SomTreeBUS tree = new SomTreeBUS { ModelFile = "som.txt" };

            tree.Train(data);
            tree.SaveModel();

            Assert.True(tree.NumCluster >= 2);
            int[] clusters = data.Inputs.Select(tree.Cluster).ToArray();
            // No cluster id may appear among both the even-indexed and the odd-indexed samples.
            Assert.Empty(clusters.Where((c, i) => i % 2 == 0).Intersect(clusters.Where((c, i) => i % 2 == 1)));
            ProcessedDataDTO[] sets = tree.Cluster(data);
            Assert.Equal(tree.NumCluster, sets.Length);
            // There must be NumCluster per-cluster sets, and together they must hold all 140
            // samples.
            Assert.Equal(140, sets.Sum(s => s.Inputs.Length));

            SomTreeBUS loaded = new SomTreeBUS { ModelFile = "som.txt" };
            loaded.LoadModel();
            Assert.Equal(clusters, data.Inputs.Select(loaded.Cluster));

            SomTreeBUS small = new SomTreeBUS();
            // With one sample fewer than twice Threshold, the tree must stay as a single cluster.
            small.Train(TestData.Make(2 * small.Threshold - 1, 3, twoGroups: true));
            Assert.Equal(1, small.NumCluster);
        }

        [Fact]
        public void HybridPicksAnExpertPerClusterSavesAndLoads()
        {
            ProcessedDataDTO data = TestData.Make(140, 3, twoGroups: true);
            // Each search range spans two powers, which keeps each cluster's grid search small.
            ProgramInfo.MinCPower = 2; ProgramInfo.MaxCPower = 3;
            ProgramInfo.MinGPower = 0; ProgramInfo.MaxGPower = 1;
            ProgramInfo.MinEPower = -3; ProgramInfo.MaxEPower = -2;
            ANNParameterBUS.HiddenNode = 4;
            ANNParameterBUS.MaxEpoch = 50;
            double max = data.ActualOutputs.Max(), min = data.ActualOutputs.Min();
            SOM_SVR_ANNModelBUS model = new SOM_SVR_ANNModelBUS { ModelFile = "hybrid", MaxOutput = max, MinOutput = min };

            model.Train(TestData.Make(140, 3, twoGroups: true));
            // Train runs twice on one instance, and the checks below apply to the state left by
            // the second call.
            model.Train(data);
            model.SaveModel();

            Assert.True(model.SomTree.NumCluster >= 2);
            Assert.Equal(model.SomTree.NumCluster, model.GridSvrs.Count);
            // Experts.txt in the model folder names one expert per cluster, separated by spaces or
            // line breaks.
            string[] experts = File.ReadAllText("hybrid\\Experts.txt").Split(' ', '\n', '\r').Where(e => e != "").ToArray();
            Assert.Equal(model.SomTree.NumCluster, experts.Length);
            Assert.All(experts, e => Assert.Contains(e, new[] { "ANN", "GridSVR" }));

            SOM_SVR_ANNModelBUS loaded = new SOM_SVR_ANNModelBUS { ModelFile = "hybrid", MaxOutput = max, MinOutput = min };
            loaded.LoadModel();
            model.Predict(data);
            double[] expected = data.ForecastClosePrices;
            loaded.Predict(data);
            Assert.Equal(expected, data.ForecastClosePrices);
            Assert.True(new MeasureBUS().CalculateMSE(data.ActualOutputs, expected) < TestData.Variance(data.ActualOutputs) / 5);
        }
    }
}
