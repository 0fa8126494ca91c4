/*
 * Keeps the run's settings in static fields and builds relative data file paths by replacing
 * bracketed tokens with them. The path methods read the fields at call time, so StockID,
 * StockModel, IoType, NumDaysBefore and NumDaysPredict must be set before a path is built.
 * Changing them later changes every path returned afterwards.
 */
namespace BUS
{
    using System;

    public static class ProgramInfo
    {
        public static string StockID;
        public static string StockModel;
        //Define input and output
        public static int IoType;
        /// <summary>
        /// These two values, with IoType, appear in every processed, training and testing file
        /// name.
        /// </summary>
        public static int NumDaysBefore;
        public static int NumDaysPredict;

        //Define training set
        public static DateTime TrainingStartDate;
        public static DateTime TrainingEndDate;

        //Define testing set
        public static DateTime TestStartDate;
        public static DateTime TestEndDate;

        //SVM Paramter
        public static double MinCPower, MaxCPower;
        public static double MinGPower, MaxGPower;
        public static double MinEPower, MaxEPower;
        
        //ANN Parameter
        public static double Momentum; //quan tinh
        public static double LearningRate;
        public static int MaxEpoch;

        //ABC Parameter
        public static bool FeatureSelection;

        //PSO Parameter
        public static int PopulationSize;
        public static int MaxIteration;

        /// <summary>
        /// Relative to the working directory, with backslash separators; StockID "ABC" gives
        /// Data\RawData\ABC.csv.
        /// </summary>
        public static string RawFile()
        {
            string s = @"Data\RawData\[StockID].csv";
            s = s.Replace("[StockID]", StockID);

            return s;
        }

        public static string ProcessedFile()
        {
            // StockID "ABC", IoType 1, NumDaysBefore 5 and NumDaysPredict 1 give
            // Data\ProcessedData\ABC_1_5_1.csv.
            string s = @"Data\ProcessedData\[StockID]_[IOType]_[NumDaysBefore]_[NumDaysPredict].csv";
            s = s.Replace("[StockID]", StockID);
            s = s.Replace("[IOType]", IoType.ToString());
            s = s.Replace("[NumDaysBefore]", NumDaysBefore.ToString());
            s = s.Replace("[NumDaysPredict]", NumDaysPredict.ToString());

            return s;
        }

        /// <summary>
        /// fileType is the last token, so it carries any extension; BagANNModelBUS passes
        /// "temp.txt" this way.
        /// </summary>
        public static string TrainingFile(string fileType)
        {
            string s = @"Data\Training\[StockID]_[StockModel]_[IOType]_";
            s += "[NumDaysBefore]_[NumDaysPredict]_[FileType]";
            s = s.Replace("[StockID]", StockID);
            s = s.Replace("[StockModel]", StockModel);
            s = s.Replace("[IOType]", IoType.ToString());
            s = s.Replace("[NumDaysBefore]", NumDaysBefore.ToString());
            s = s.Replace("[NumDaysPredict]", NumDaysPredict.ToString());
            s = s.Replace("[FileType]", fileType);

            return s;
        }

        /// <summary>
        /// Same pattern as TrainingFile, but under Data\Testing.
        /// </summary>
        public static string TestingFile(string fileType)
        {
            string s = @"Data\Testing\[StockID]_[StockModel]_[IOType]_";
            s += "[NumDaysBefore]_[NumDaysPredict]_[FileType]";
            s = s.Replace("[StockID]", StockID);
            s = s.Replace("[StockModel]", StockModel);
            s = s.Replace("[IOType]", IoType.ToString());
            s = s.Replace("[NumDaysBefore]", NumDaysBefore.ToString());
            s = s.Replace("[NumDaysPredict]", NumDaysPredict.ToString());
            s = s.Replace("[FileType]", fileType);

            return s;
        }    
    }
}
