/*
 * Groups points into a fixed number of clusters with k-means, and the whole run happens in the
 * constructor. Each variable is first standardized to zero mean and unit population sigma, so
 * distances weigh all variables alike; clustering then works only on this normalized copy. Points
 * start in clusters drawn from a random generator with a fixed seed, so the same input gives the
 * same result. Each iteration recomputes every cluster mean from its members, then moves every
 * point to the nearest mean by Euclidean distance, and the loop stops early once a pass changes no
 * assignment. ClusterMeans maps the centroids back to the original units.
 */
using System;
using System.Collections.Generic;

namespace Theta
{
    public class clsKMeans
    {
        List<double[]> normData;       //Normalized data.  (x,y ...)
        int dim;                       //Dimensionality
        double[] variableMean;         //Average for each variable
        double[] variableSigma;        //1 sigma for each variable.
        int nClusters;                 //Number of clusters.
        List<double[]> clusterMean;    //Cluster centroids (the "means")
        List<int> clusterAssignment;   //Cluster assignments, parallel to normData.  Contains cluster number.
        /// <summary>
        /// After the constructor, 0 means the last pass changed no assignment; a nonzero value
        /// means the iteration limit ended the run.
        /// </summary>
        int nChanges;                  //changes to cluster assignment in last iteration.
        

        public clsKMeans(List<double[]> data, int nClusters, int maxIterations)
        {
            // Normalization must come first, because it sets dim, variableMean and variableSigma,
            // which Cluster and ClusterMeans rely on.
            normData = NormalizeData(data);
            this.nClusters = nClusters;

            Cluster(nClusters, maxIterations);
        }

        public int NClusters
        {
            get { return nClusters; }
        }
        public int NChanges
        {
            get { return nChanges; }
        }
        public List<int> ClusterAssignment
        {
            get { return clusterAssignment; }
        }
        public List<double[]> ClusterMeans
        {
            get 
            {
                List<double[]> results = new List<double[]>();
                for (int i = 0; i < clusterMean.Count; i++)
                {
                    double[] meanPoint = new double[dim];

                    for (int j = 0; j < dim; j++)
                    {
                        // Undoes the normalization per variable: a normalized 0.5 with mean 10 and
                        // sigma 2 maps back to 11. An empty cluster's NaN mean stays NaN.
                        meanPoint[j] = clusterMean[i][j] * variableSigma[j] + variableMean[j];
                    }
                    results.Add(meanPoint);
                }
                return results; 
            }
        }



        //****************************************************************************************************
        //**** Private Members.                                                                           ****
        //****************************************************************************************************

        List<double[]> NormalizeData(List<double[]> data)
        {
            int npoints = data.Count;
            // The first point fixes the dimension, so data must be non-empty and every point must
            // have at least that many values.
            dim = data[0].Length;
            List<double[]> result = new List<double[]>();

            variableMean = new double[dim];
            variableSigma = new double[dim];

            //Calc means.
            for (int i = 0; i < npoints; i++)
            {
                double[] pt = data[i];
                for (int j = 0; j < dim; j++)
                {
                    variableMean[j] += pt[j];
                }
            }
            for (int i = 0; i < dim; i++)
            {
                variableMean[i] /= npoints;
            }

            //Calc sigmas
            for (int i = 0; i < npoints; i++)
            {
                double[] pt = data[i];
                for (int j = 0; j < dim; j++)
                {
                    variableSigma[j] += (pt[j] - variableMean[j]) * (pt[j] - variableMean[j]);
                }
            }
            for (int i = 0; i < dim; i++)
            {
                // Population sigma (divides by N, not N-1). A constant variable gives sigma 0, which
                // is replaced by 1 so its normalized values are all 0.
                variableSigma[i] /= npoints;
                variableSigma[i] = Math.Sqrt(variableSigma[i]); //sigma
                if (variableSigma[i] == 0) variableSigma[i] = 1;
            }

            //normalize
            for (int i = 0; i < npoints; i++)
            {
                double[] npt = new double[dim];
                for (int j = 0; j < dim; j++)
                {
                    // Standardizes each value; with mean 10 and sigma 2, the value 14 becomes 2.
                    npt[j] = (data[i][j] - variableMean[j]) / variableSigma[j];
                }
                result.Add(npt);
            }

            return result;
        }

        void Cluster(int nClusters, int iterations)
        {
            //Allocate data stores.
            clusterMean = new List<double[]>();
            clusterAssignment = new List<int>();
            int nPoints = normData.Count;
            
            // The fixed seed 10 makes the starting assignment, and so the whole result, repeatable
            // for the same data.
            Random rnd = new Random(10);

            //Assign data points to random clusters for first iterations.
            for (int i = 0; i < nPoints; i++)
            {
                // Next returns a value from 0 to nClusters-1, a valid cluster index; a cluster may
                // start with no points.
                clusterAssignment.Add(rnd.Next(this.nClusters));
            }




            //Do iterations
            for (int i = 0; i < iterations; i++)
            {
                // Means are rebuilt from scratch each pass, so clusterMean[j] always reflects the
                // current assignments.
                clusterMean.Clear();    //reset cluster means each iteration.
                nChanges = 0;

                //****************************************************************************************************
                //**** Get mean of each clusters points.                                                          ****
                //****************************************************************************************************
                for (int j = 0; j < this.nClusters; j++)
                {
                    int clPts = 0;
                    double[] npt = new double[dim];
                    //Sum points for jth cluster
                    for (int k = 0; k < nPoints; k++)
                    {
                        if (clusterAssignment[k] == j)
                        {
                            //Add in dimensions
                            for (int z = 0; z < dim; z++)
                            {
                                npt[z] += normData[k][z];
                            }
                            //Mark number of contributors
                            clPts++;
                        }
                    }
                    //Divide each dimension by number of contributors.
                    for (int z = 0; z < dim; z++)
                    {
                        // A cluster with no members gives 0/0, so its mean is NaN in every
                        // dimension.
                        npt[z] /= clPts;
                    }
                    //Mark point as mean of jth cluster
                    clusterMean.Add(npt);
                }



                //****************************************************************************************************
                //**** For each data point, reassign it to the closest mean/cluster.                              ****
                //****************************************************************************************************
                for (int j = 0; j < nPoints; j++)
                {
                    //Store old assignment.
                    int oldCluster = clusterAssignment[j];

                    //initialize closest cluster
                    double[] mpt = clusterMean[0];
                    double dist = 0;
                    for (int k = 0; k < dim; k++)
                    {
                        dist += (normData[j][k] - mpt[k]) * (normData[j][k] - mpt[k]);
                    }
                    dist = Math.Sqrt(dist);
                    // A NaN distance to cluster 0 (an empty cluster) becomes infinity, so any real
                    // distance beats it. Later NaN distances fail the < test and are never chosen,
                    // so points never move into an empty cluster.
                    double mindist = double.IsNaN(dist) ? double.PositiveInfinity : dist;
                    // Each point starts at cluster 0 and moves only when a strictly closer mean is
                    // found, so ties go to the lower cluster number.
                    clusterAssignment[j] = 0;



                    //Find uts closest
                    for (int k = 1; k < this.nClusters; k++)
                    {
                        mpt = clusterMean[k];
                        dist = 0;
                        for (int z = 0; z < dim; z++)
                        {
                            dist += (normData[j][z] - mpt[z]) * (normData[j][z] - mpt[z]);
                        }
                        dist = Math.Sqrt(dist);

                        //If closer store it.
                        if (dist < mindist)
                        {
                            mindist = dist;
                            //Mark it
                            clusterAssignment[j] = k;
                        }
                    }
                    // The comparison is with the assignment before this pass; in the first pass
                    // that is the random start.
                    if (clusterAssignment[j] != oldCluster)
                    {
                        nChanges++;
                    }

                }

                //Check for convergence:
                if (nChanges == 0)
                {
                    // Setting i to the limit ends the for loop after this pass, leaving nChanges
                    // at 0.
                    i = iterations; //Break.
                }

            }

        }

    }
}
