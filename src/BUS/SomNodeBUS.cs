/*
 * Holds a Kohonen network with four integer links, for the left and right children and clusters;
 * each link is -1 until a caller sets it.
 */
namespace BUS
{
    public class SomNodeBUS
    {
        /// <summary>
        /// Null until assigned through Network.
        /// </summary>
        private NeuronDotNet.Core.SOM.KohonenNetwork _network;
        private int _leftChild = -1;
        private int _righChild = -1;
        private int _leftCluster = -1;
        private int _rightCluster = -1;

        public NeuronDotNet.Core.SOM.KohonenNetwork Network
        {
            get { return _network; }
            set { _network = value; }
        }

        public int LeftChild
        {
            get { return _leftChild; }
            set { _leftChild = value; }
        }

        public int RighChild
        {
            get { return _righChild; }
            set { _righChild = value; }
        }

        public int LeftCluster
        {
            get { return _leftCluster; }
            set { _leftCluster = value; }
        }

        public int RightCluster
        {
            get { return _rightCluster; }
            set { _rightCluster = value; }
        }

        public SomNodeBUS()
        {

        }
    }
}
