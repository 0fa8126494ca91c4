/*
 * Splits data into clusters with a binary tree of self-organizing maps and routes new rows down
 * that tree. Train recursively trains a two-way SOM on the current rows. A split becomes a tree
 * node only when both halves have at least Threshold rows; otherwise the rows become a leaf
 * cluster, numbered in order of creation. Nodes are kept in a list in preorder and refer to
 * children by list index and to leaves by cluster number. Cluster walks that list from node 0, and
 * SaveModel and LoadModel keep the list, NumCluster and each node's network in matching files.
 */
namespace BUS
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using NeuronDotNet.Core.SOM;
    using DTO;

    public class SomTreeBUS
    {
        private List<SomNodeBUS> _tree = new List<SomNodeBUS>(); 
        /// <summary>
        /// Minimum rows on each side for a split to become a node; default 30.
        /// </summary>
        private int _threshold = 30;
        private int _numCluster = 0;
        private string _modelFile;

        public List<SomNodeBUS> Tree
        {
            get
            {
                return _tree;
            }
            set
            {
                _tree = value;
            }
        }

        public int Threshold
        {
            get
            {
                return _threshold;
            }
            set
            {
                _threshold = value;
            }
        }

        public int NumCluster
        {
            get
            {
                return _numCluster;
            }
            set
            {
                _numCluster = value;
            }
        }
        public string ModelFile
        {
            get
            {
                return _modelFile;
            }
            set
            {
                _modelFile = value;
            }
        }
     
        public void Train(ProcessedDataDTO data)
        {
            _tree = new List<SomNodeBUS>();
            _numCluster = 0;
            // The root call has no parent, so if the first split is rejected the tree stays empty
            // and NumCluster becomes 1.
            Recur(data, null, 0);
        }

        private void Recur(ProcessedDataDTO data, SomNodeBUS parentNode, int leftOrRight)
        {
            KohonenNetwork network = SomBUS.Train(data.Inputs);
            ProcessedDataDTO[] clusteredData = SomBUS.Cluster(data, network);
            // On rejection the network just trained is dropped and these rows form one leaf, whose
            // id is recorded on the parent's matching side.
            if (clusteredData[0].Inputs.Length < _threshold || clusteredData[1].Inputs.Length < _threshold)
            {
                if (parentNode != null)
                {
                    if (leftOrRight == 0)
                    {
                        parentNode.LeftCluster = _numCluster;
                    }
                    else
                    {
                        parentNode.RightCluster = _numCluster;
                    }
                }
                _numCluster++;

            }
            else
            {
                // The node is added before recursing, so it takes the next list index and its
                // subtrees follow it; the left subtree is built fully before the right.
                SomNodeBUS newNode = new SomNodeBUS();
                newNode.Network = network;
                _tree.Add(newNode);

                if (parentNode != null)
                {
                    if (leftOrRight == 0)
                        parentNode.LeftChild = _tree.Count - 1;
                    else
                        parentNode.RighChild = _tree.Count - 1;
                }

                Recur(clusteredData[0], newNode, 0);
                Recur(clusteredData[1], newNode, 1);
            }
        }

        public int Cluster(double[] sample)
        {
            // With one cluster the tree is empty (see Train), so the walk below would have no node
            // 0.
            if (_numCluster == 1)
            {
                return 0;
            }

            int k = 0;
            // From the root, each node's SOM picks side 0 (left) or the other side. A stored
            // cluster id other than -1 ends the walk; otherwise the walk moves to that side's
            // child index.
            while (true)
            {
                int c = SomBUS.Cluster(sample, _tree[k].Network);
                if (c == 0)
                {
                    if (_tree[k].LeftCluster != -1)
                    {
                        return _tree[k].LeftCluster;
                    }
                    k = _tree[k].LeftChild;
                }
                else 
                {
                    if (_tree[k].RightCluster != -1)
                    {
                        return _tree[k].RightCluster;
                    }
                    k = _tree[k].RighChild;
                }
            }
        }

        public ProcessedDataDTO[] Cluster(ProcessedDataDTO data)
        {
            // Rows keep their original relative order within each cluster; a cluster that gets no
            // rows comes back with empty arrays.
            ProcessedDataDTO[] dataClusters = new ProcessedDataDTO[_numCluster];
            List<int>[] clusterIndex = new List<int>[_numCluster];
            // Row width is taken from the first row, so data must have at least one row.
            int inputLen = data.Inputs[0].Length;

            for (int i = 0; i < _numCluster; i++)
            {
                dataClusters[i] = new ProcessedDataDTO();
                clusterIndex[i] = new List<int>();
            }

            for (int i = 0; i < data.Inputs.Length; i++)
            {
                int c = Cluster(data.Inputs[i]);
                clusterIndex[c].Add(i);
            }

            for (int i = 0; i < dataClusters.Length; i++)
            {
                dataClusters[i].Inputs = new double[clusterIndex[i].Count][];
                dataClusters[i].ActualOutputs = new double[clusterIndex[i].Count];
                for (int j = 0; j < clusterIndex[i].Count; j++)
                {
                    // Rows are copied element by element, so the returned clusters share no row
                    // arrays with data.
                    dataClusters[i].Inputs[j] = new double[inputLen];
                    for (int k = 0; k < inputLen; k++)
                    {
                        dataClusters[i].Inputs[j][k] = data.Inputs[clusterIndex[i][j]][k];
                    }

                    dataClusters[i].ActualOutputs[j] = data.ActualOutputs[clusterIndex[i][j]];
                }
            }

            return dataClusters;
        }
        public void SaveModel()
        {
            using StreamWriter w = new StreamWriter(_modelFile);

            // File layout: cluster count, node count, then one line per node with LeftChild,
            // RighChild, LeftCluster and RightCluster separated by spaces.
            w.WriteLine(_numCluster.ToString());
            w.WriteLine(_tree.Count.ToString());
            // Node network files drop every ".txt" from ModelFile and append the index; for
            // "som.txt", node 2 goes to "som2.txt".
            string modelFile=_modelFile.Replace(".txt","");
            modelFile+="[count].txt";

            for (int i = 0; i < _tree.Count; i++)
            {
                string s = _tree[i].LeftChild + " " + _tree[i].RighChild + " " + _tree[i].LeftCluster + " " + _tree[i].RightCluster;
                w.WriteLine(s);
                string fileName=modelFile.Replace("[count]",i.ToString());
                SomBUS.SaveModel(_tree[i].Network, fileName);
            }
            
            w.Close();
        }
        /// <summary>
        /// Reads the layout SaveModel writes and rebuilds nodes in the same order, so stored child
        /// indices stay valid; each network comes from a file named the same way.
        /// </summary>
        public void LoadModel()
        {
            using StreamReader r = new StreamReader(_modelFile);
            string s = r.ReadLine();
            _numCluster = Convert.ToInt32(s);
            s = r.ReadLine();
            int nodeCount = Convert.ToInt32(s);
            _tree = new List<SomNodeBUS>();

            string modelFile = _modelFile.Replace(".txt", "");
            modelFile += "[count].txt";

            for(int i=0;i<nodeCount;i++)
            {
                SomNodeBUS item = new SomNodeBUS();
                s=r.ReadLine();
                string[] items = s.Split(' ');
                item.LeftChild=Convert.ToInt32(items[0]);
                item.RighChild=Convert.ToInt32(items[1]);
                item.LeftCluster=Convert.ToInt32(items[2]);
                item.RightCluster=Convert.ToInt32(items[3]);

                string fileName=modelFile.Replace("[count]",i.ToString());
                item.Network = SomBUS.LoadModel(fileName);
                _tree.Add(item);
            }

            r.Close();
        }
    }
}
