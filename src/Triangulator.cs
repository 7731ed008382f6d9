using System.Collections.Generic;
using UnityEngine;

struct Triangle
{
	public int p1;
	public int p2;
	public int p3;
	public Triangle(int point1, int point2, int point3)
	{
		p1 = point1;
		p2 = point2;
		p3 = point3;
	}
}
class Edge
{
	public int p1;
	public int p2;

	public Edge(int point1, int point2)
	{
		p1 = point1;
		p2 = point2;
	}

	public Edge() : this(0, 0) {}

	public bool Equals(Edge other)
	{
		// Edges match regardless of direction, so A-B equals B-A.
		return ((this.p1 == other.p2 && this.p2 == other.p1) || (this.p1 == other.p1 && this.p2 == other.p2));
	}
}
public class Triangulator
{
	public Triangulator ()
	{}

	/// <summary>
	/// Returns true when p lies inside or on the circle through p1, p2 and p3, found as the
	/// crossing of two perpendicular bisectors.
	/// </summary>
	static bool TriangulatePolygonSubFunc_InCircle (Vector2 p, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		//if all 3 points are colinear, then define isCircumscribed as false
		if(Mathf.Abs((p2.x - p1.x) * (p3.y - p1.y) - (p3.x - p1.x) * (p2.y - p1.y)) < float.Epsilon)
		{
			return false;
		}

		float tm1, tm2, Mx1, Mx2, My1, My2, Rx, Ry;

		//if p2.y == p1.y or p2.y == p3.y, there will be a division by 0
		if (Mathf.Abs (p2.y - p1.y) < float.Epsilon) 
		{
			tm2 = -(p3.x - p2.x) / (p3.y - p2.y);
			Mx2 = (p2.x + p3.x) * 0.5f;
			My2 = (p2.y + p3.y) * 0.5f;
			Rx = (p2.x + p1.x) * 0.5f; //mid point between 1et 2 on x
			Ry = tm2 * (Rx - Mx2) + My2;
		}
		else if (Mathf.Abs (p3.y - p2.y) < float.Epsilon) 
		{
			tm1 = -(p2.x - p1.x) / (p2.y - p1.y);
			Mx1 = (p1.x + p2.x) * 0.5f;
			My1 = (p1.y + p2.y) * 0.5f;
			Rx = (p3.x + p2.x) * 0.5f; //mid point between 2 et 3 on x
			Ry = tm1 * (Rx - Mx1) + My1;
		} 
		else
		{
			tm1 = -(p2.x - p1.x) / (p2.y - p1.y);
			tm2 = -(p3.x - p2.x) / (p3.y - p2.y);
			Mx1 = (p1.x + p2.x) * 0.5f;
			Mx2 = (p2.x + p3.x) * 0.5f;
			My1 = (p1.y + p2.y) * 0.5f;
			My2 = (p2.y + p3.y) * 0.5f;
			Rx = (tm1 * Mx1 - tm2 * Mx2 + My2 - My1) / (tm1 - tm2);
			Ry = tm1 * (Rx - Mx1) + My1;
		}
			
		//r is the radius of circumscribed circle
		float dx = p2.x - Rx;
		float dy = p2.y - Ry;
		float rsqr = dx * dx + dy * dy;
		
		dx = p.x - Rx;
		dy = p.y - Ry;
		// Squared distances are compared, so no square root is needed.
		double drsqr = dx * dx + dy * dy;
		
		return (drsqr <= rsqr);
	}
	
	/// <summary>
	/// Incremental Bowyer-Watson Delaunay triangulation of the points' x and y. It needs at least
	/// one vertex, since index 0 is read unguarded, and returns index triples into the input array.
	/// </summary>
	public static int[] TriangulatePolygon (Vector3[] XYofVertices)
	{
		int VerticesCount = XYofVertices.Length;
		//find the most extreme points in the co-ordinates to define a containing triangle.
		float left, right, top, bottom;
		left = right = XYofVertices [0].x;
		top = bottom = XYofVertices [0].y;
		for (int i = 1; i < VerticesCount; i++) 
		{
			if (XYofVertices [i].x < left) 
			{
				left = XYofVertices [i].x;
			} 
			else if (XYofVertices [i].x > right) 
			{
				right = XYofVertices [i].x;
			}
			// In this routine "top" is the smallest y and "bottom" the largest.
			if (XYofVertices [i].y < top) 
			{
				top = XYofVertices [i].y;
			} 
			else if (XYofVertices [i].y > bottom) 
			{
				bottom = XYofVertices [i].y;
			}
		}

		float dx = right - left;
		float dy = bottom - top;
		float dmax = (dx > dy)? dx : dy;
		float midx = (right + left) * 0.5f; //mid x
		float midy = (bottom + top) * 0.5f; //mid y

		Vector2[] vertices = new Vector2[3 + VerticesCount];

		//Copy the original contents into that array
		for (int i = 0; i < VerticesCount; i++) 
		{
			vertices[i] = XYofVertices[i];
		}
		
		//contain all the points in a triangle - or the circumcircle algorithm breaks.
		vertices [VerticesCount] = new Vector2 (midx - 2.0f * dmax, midy - dmax);
		vertices [VerticesCount + 1] = new Vector2 (midx, midy + 2.0f * dmax);
		vertices [VerticesCount + 2] = new Vector2 (midx + 2.0f * dmax, midy - dmax);

		List<Triangle> triangle = new List<Triangle>();

		//add supertriangle as seed for the algorithm
		triangle.Add(new Triangle(VerticesCount, VerticesCount + 1, VerticesCount + 2));

		//include each point one at a time to determine triangles
		for (int i = 0; i < VerticesCount; i++) 
		{
			List<Edge> edge = new List<Edge>();
			//set up the edge buffer. (if point falls within a circumscribing circle, then the triangle sides are remembered for further processing
			for (int j = 0; j < triangle.Count; j++) 
			{
				// Every triangle whose circumcircle contains the new point is removed and its
				// three edges kept.
				if (TriangulatePolygonSubFunc_InCircle (vertices [i], vertices [triangle [j].p1], vertices [triangle [j].p2], vertices [triangle [j].p3])) 
				{
					edge.Add (new Edge (triangle [j].p1, triangle [j].p2));
					edge.Add (new Edge (triangle [j].p2, triangle [j].p3));
					edge.Add (new Edge (triangle [j].p3, triangle [j].p1));
					// j is stepped back because RemoveAt shifts the next triangle into this slot.
					triangle.RemoveAt (j);
					j--;
				}
			}

			if (i >= VerticesCount)
				continue;

			//for each edge :
			//1. if duplicate, remove it (both together)
			for (int j = edge.Count - 2; j >= 0; --j) 
			{
				for (int k = edge.Count - 1; k >= (j + 1); --k) 
				{
					if (edge [j].Equals (edge [k])) 
					{
						edge.RemoveAt (k);
						edge.RemoveAt (j);
						--k;
						continue;
					}
				}
			}
            
			//2. add triangles they your new selected node (formed with the edge) + the new test point
			for (int j = 0; j < edge.Count; j++) 
			{
				// Each outline edge is joined to the new point to refill the hole.
				triangle.Add (new Triangle (edge [j].p1, edge [j].p2, i));
			}
			edge.Clear();
			edge = null;
		}

		//remove any triangles with supertriangle vertices
		for (int i = triangle.Count - 1; i >= 0; --i) 
		{
			// Triangles touching any super triangle corner are removed, so only input vertices are
			// referenced.
			if ((triangle [i].p1 < VerticesCount) && (triangle [i].p2 < VerticesCount)
				&& (triangle [i].p3 < VerticesCount))
				continue;
			else
				triangle.RemoveAt (i);
			}

		triangle.TrimExcess();

		//place the resultant triangle list into the provided vertex and index arrays to create the mesh
		int[] triangles = new int[3 * triangle.Count];
		for (int i = 0; i < triangle.Count; i++) 
		{
			triangles[3 * i] = triangle [i].p1;
			triangles[3 * i + 1] = triangle [i].p2;
			triangles[3 * i + 2] = triangle [i].p3;
		}

		return triangles;
	}
}
