/*
 * The contract the example drives: train, save, load into a new instance, and predict one row or a
 * whole set.
 */
using DTO;

namespace BUS
{
    public interface IModelBUS
    {
        string ModelFile { get; set; }

        double MinError { get; set; }

        void Train(ProcessedDataDTO data);

        double Predict(double[] input);

        void Predict(ProcessedDataDTO data);

        void SaveModel();

        void LoadModel();
    }
}
