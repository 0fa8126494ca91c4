/*
 * Builds a synthetic two-regime dataset, scales it, and splits it into a training part and a
 * testing part. It sets the static search and network settings that the models read, so these must
 * be assigned before any model trains. For each of five model kinds, it trains and saves one
 * instance. It then has a second instance from the same factory load the saved files, predict the
 * test part, and print its error measures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BUS;
using DTO;

// The models write their files by name into the current folder, so the example works in a new
// temporary one.
Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("forecast-example").FullName);

// Two regimes of three inputs, and a close price that is a smooth function of them.
Random random = new Random(1);
int numSample = 240, numTraining = 200;
ProcessedDataDTO all = new ProcessedDataDTO();
all.Inputs = new double[numSample][];
all.ActualOutputs = new double[numSample];
all.Dates = new DateTime[numSample];
for (int i = 0; i < numSample; i++)
{
    // Even rows keep the first two inputs in [0, 4) and odd rows shift them to [6, 10), so the two
    // regimes alternate row by row.
    double offset = i % 2 == 0 ? 0 : 6;
    all.Inputs[i] = new double[] { offset + random.NextDouble() * 4, offset + random.NextDouble() * 4, random.NextDouble() * 10 };
    // For example, inputs (π/2, 2, 5) give 50 + 5·1 + 0.3·2·5 = 58.
    all.ActualOutputs[i] = 50 + 5 * Math.Sin(all.Inputs[i][0]) + 0.3 * all.Inputs[i][1] * all.Inputs[i][2];
    all.Dates[i] = new DateTime(2020, 1, 1).AddDays(i);
}

// Max and min are found over all 240 rows before the split, so both parts are scaled alike.
DataHandlerBUS.FindMaxMin(all, "scale.txt");
DataHandlerBUS.ScaleByMaxMin(all, "scale.txt", false);
double[] outputRange = DataHandlerBUS.ReadScaleFile("scale.txt")[3];

// Rows 0 to 199 train and rows 200 to 239 test, and both parts hold both regimes because they
// alternate.
ProcessedDataDTO training = Part(all, 0, numTraining);
ProcessedDataDTO testing = Part(all, numTraining, numSample);

ProgramInfo.StockID = "DEMO";
ProgramInfo.MinCPower = 2; ProgramInfo.MaxCPower = 3;
ProgramInfo.MinGPower = 0; ProgramInfo.MaxGPower = 1;
ProgramInfo.MinEPower = -3; ProgramInfo.MaxEPower = -2;
ProgramInfo.FeatureSelection = true;
ProgramInfo.PopulationSize = 6;
ProgramInfo.MaxIteration = 3;
ANNParameterBUS.HiddenNode = 6;
ANNParameterBUS.MaxEpoch = 100;

// Factories rather than instances, so each loaded model is a new object with the same file names
// as the one that was saved.
Dictionary<string, Func<IModelBUS>> models = new Dictionary<string, Func<IModelBUS>>();
models["ANN"] = () => new ANNModelBUS { ModelFile = "ann.bin", CrossFile = "ann_cross.txt", MaxOutput = outputRange[0], MinOutput = outputRange[1] };
models["BagANN"] = () => new BagANNModelBUS { ModelFile = "bagann.bin", CrossFile = "bagann_cross.txt", MaxOutput = outputRange[0], MinOutput = outputRange[1] };
models["GaSVR"] = () => new GaSVRModelBUS { ModelFile = "gasvr.txt", SelectedFeaturesFile = "gasvr_features.txt", GaSearchFile = "gasvr_search.txt" };
models["GridSVR"] = () => new GridSVRModelBUS { ModelFile = "gridsvr.txt", GridSearchFile = "gridsvr_search.txt" };
models["SOM_SVR_ANN"] = () => new SOM_SVR_ANNModelBUS { ModelFile = "somsvrann", MaxOutput = outputRange[0], MinOutput = outputRange[1] };

foreach (KeyValuePair<string, Func<IModelBUS>> entry in models)
{
    ProgramInfo.StockModel = entry.Key;
    IModelBUS model = entry.Value();
    model.Train(training);
    model.SaveModel();

    // This instance never trains, so its predictions come from what SaveModel wrote and LoadModel
    // reads.
    IModelBUS loaded = entry.Value();
    loaded.LoadModel();
    loaded.Predict(testing);

    MeasureBUS measure = new MeasureBUS();
    measure.CalculateMeasures(testing);
    measure.SaveResult(ProgramInfo.TestingFile("result.csv"), testing);
    Console.WriteLine("{0}: MSE {1:0.000}, tolerance {2:0.00}%, hit rate {3:0.00}%", entry.Key, measure.MSE, measure.TOLERANCE, measure.HitRate);
}

// The end index is exclusive. Range slicing copies the arrays, but each part shares its row arrays
// with data.
static ProcessedDataDTO Part(ProcessedDataDTO data, int start, int end)
{
    ProcessedDataDTO part = new ProcessedDataDTO();
    part.Inputs = data.Inputs[start..end];
    part.ActualOutputs = data.ActualOutputs[start..end];
    part.Dates = data.Dates[start..end];
    return part;
}
