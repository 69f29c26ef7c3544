/*
 * Stores one triangular facet as up to three parallel index arrays of length three, one entry per
 * corner, for vertices, normals and texture coordinates.
 */
namespace Theta
{
    /// <summary>
    /// Facets can either use only vertices, vertices and normals, or vertices, normals, and texture.
    /// </summary>
    public class clsFacets {
        /// <summary>
        /// Index arrays that the chosen constructor does not fill stay null, so callers must check
        /// NormalIndex and TextureIndex before indexing them.
        /// </summary>
        private int[] vertexIndex;
        private int[] normalIndex;
        private int[] textureIndex;

        public clsFacets(int v1, int v2, int v3) {
            this.vertexIndex = new int[] { v1, v2, v3 };
        }

        public clsFacets(int v1, int n1, int v2, int n2, int v3, int n3) {
            this.vertexIndex = new int[] { v1, v2, v3 };
            this.normalIndex = new int[] { n1, n2, n3 };
        }

        /// <summary>
        /// Arguments come grouped per corner as vertex, normal, texture. They are split
        /// column-wise, so corner k's three indices land at position k of each array.
        /// </summary>
        public clsFacets(int v1, int n1,int t1, int v2, int n2,int t2, int v3, int n3, int t3) {
            this.vertexIndex = new int[] { v1, v2, v3 };
            this.normalIndex = new int[] { n1, n2, n3 };
            this.textureIndex = new int[] { t1, t2, t3 };
        }

        public int[] VertexIndex {get{return this.vertexIndex;} set{this.vertexIndex = value;}}
        public int[] NormalIndex {get{return this.normalIndex;} set{this.normalIndex = value;}}
        public int[] TextureIndex { get { return this.textureIndex; } set { this.textureIndex = value; } }
    }
}
