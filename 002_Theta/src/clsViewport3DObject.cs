using System;
using System.Collections.Generic;

namespace Theta
{
	/// <summary>
	/// One 3D object imported by cls3DFileIO: its vertices, normals, texture coordinates and
	/// facets (indices into those lists). The lists start empty and are filled by the reader.
	/// </summary>
	public class clsViewport3DObject
	{
		private List<clsVector4D> vertices = new List<clsVector4D>();
		private List<clsVector3D> normals = new List<clsVector3D>();
		private List<clsVector3D> textures = new List<clsVector3D>();
		private List<clsFacets> facets = new List<clsFacets>();

		public List<clsVector4D> Vertices
		{
			get { return vertices; }
		}

		public List<clsVector3D> Normals
		{
			get { return normals; }
		}

		public List<clsVector3D> Textures
		{
			get { return textures; }
		}

		public List<clsFacets> Facets
		{
			get { return facets; }
		}
	}
}
