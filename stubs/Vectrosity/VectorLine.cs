// Small working replacement for the Vectrosity line library: lines keep the very point arrays
// they were made from, shapes and text are written as points, and nothing is drawn. Its screen
// listing tells what would be on screen, for the host's `show`.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Discrete }
	public enum Joins { None }
	public enum Visibility { Dynamic, Static }
	public enum Brightness { Fog, None }

	public class VectorLine
	{
		static Color defaultColor = Color.white;
		static int defaultDepth;
		internal static Camera lineCamera;
		internal static List<object> made = new List<object>();
		public static int vectorLayer = 31;

		public GameObject vectorObject;
		public Vector2[] points2;
		internal Vector3[] points3;
		internal Color[] colors;
		public int depth;
		internal string text;
		internal Transform drawTransform;
		internal bool bound;

		VectorLine(string name, Vector2[] points2, Vector3[] points3, Color[] colors)
		{
			vectorObject = new GameObject(name, typeof(Renderer));
			vectorObject.layer = vectorLayer;
			this.points2 = points2;
			this.points3 = points3;
			this.colors = colors;
			depth = defaultDepth;
			made.Add(this);
		}

		static Color[] Fill(int points, Color color)
		{
			Color[] colors = new Color[Math.Max(1, points / 2)];
			for (int i = 0; i < colors.Length; i++) colors[i] = color;
			return colors;
		}

		/// <summary>
		/// Only colour and depth are kept as defaults for lines made later; material, width, cap
		/// length, line type and joins are ignored, unlike Vectrosity, which applies them to new
		/// lines.
		/// </summary>
		public static void SetLineParameters(Color color, Material material, float width, float capLength, int depth, LineType lineType, Joins joins)
		{
			defaultColor = color;
			defaultDepth = depth;
		}
		public static void SetCamera(Camera camera) { lineCamera = camera; }
		public static void SetCamera() { lineCamera = Camera.main; }
		public static void SetDepth(Transform thisTransform, int depth) { }

		public static VectorLine MakeLine(string name, Vector2[] points) { return MakeLine(name, points, defaultColor); }
		public static VectorLine MakeLine(string name, Vector2[] points, Color color) { return new VectorLine(name, points, null, Fill(points.Length, color)); }
		public static VectorLine MakeLine(string name, Vector2[] points, Color[] colors) { return new VectorLine(name, points, null, colors); }
		public static VectorLine MakeLine(string name, Vector3[] points) { return new VectorLine(name, null, points, Fill(points.Length, defaultColor)); }

		public static Vector2[] BytesToVector2Array(byte[] bytes)
		{
			Vector2[] points = new Vector2[bytes.Length / 8];
			for (int i = 0; i < points.Length; i++)
				points[i] = new Vector2(BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(i * 8)), BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(i * 8 + 4)));
			return points;
		}
		public static Vector3[] BytesToVector3Array(byte[] bytes)
		{
			Vector3[] points = new Vector3[bytes.Length / 12];
			for (int i = 0; i < points.Length; i++)
				points[i] = new Vector3(BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(i * 12)), BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(i * 12 + 4)),
					BinaryPrimitives.ReadSingleLittleEndian(bytes.AsSpan(i * 12 + 8)));
			return points;
		}

		public void SetColor(Color color) { for (int i = 0; i < colors.Length; i++) colors[i] = color; }

		// The rectangle's 4 segments, 8 points, from index on.
		public void MakeRect(Vector2 a, Vector2 b, int index)
		{
			Vector2[] corners = { a, new Vector2(b.x, a.y), b, new Vector2(a.x, b.y) };
			for (int i = 0; i < 4; i++)
			{
				points2[index + i * 2] = corners[i];
				points2[index + i * 2 + 1] = corners[(i + 1) % 4];
			}
		}

		// segments × 2 points from index on.
		public void MakeCircle(Vector2 origin, float radius, int segments, int index)
		{
			for (int i = 0; i < segments; i++)
				for (int end = 0; end < 2; end++)
				{
					double angle = 2 * Math.PI * (i + end) / segments;
					points2[index + i * 2 + end] = origin + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * radius;
				}
		}

		// One plain stroke per character, size apart; the text is kept.
		public void MakeText(string text, Vector2 position, float size)
		{
			this.text = text ?? "";
			var points = new List<Vector2>();
			for (int i = 0; i < this.text.Length; i++)
			{
				if (this.text[i] == ' ') continue;
				points.Add(new Vector2(position.x + i * size, position.y));
				points.Add(new Vector2(position.x + i * size + size * 0.5f, position.y + size));
			}
			points2 = points.ToArray();
			colors = Fill(points2.Length, colors.Length > 0 ? colors[0] : defaultColor);
		}

		public void ZeroPoints()
		{
			if (points2 != null) Array.Clear(points2, 0, points2.Length);
			if (points3 != null) Array.Clear(points3, 0, points3.Length);
		}

		public void Draw() { }
		public void Draw(Transform thisTransform) { drawTransform = thisTransform; }

		// Each line on screen, each set of points, and each object bound by ObjectSetup that lies
		// in front of the line camera within its far plane.
		public static List<string> ScreenListing()
		{
			var listing = new List<string>();
			// A line whose object has been destroyed is dropped from the list before listing, so
			// it is never shown again.
			made.RemoveAll(m => !(m is VectorLine l ? l.vectorObject : ((VectorPoints)m).vectorObject));
			foreach (object m in made)
			{
				if (m is VectorPoints dots)
				{
					string shades = "";
					for (int i = 0; i < dots.points.Length; i++)
						if (dots.points[i] != Vector2.zero) shades += string.Format(" {0:F2}", dots.colors[i].grayscale);
					listing.Add("points " + dots.vectorObject.name + shades);
					continue;
				}
				VectorLine line = (VectorLine)m;
				Vector3 at = line.vectorObject.transform.position;
				// Bound lines are left out here and are reported through their objects below; a
				// line whose object lies a screen height or more above or below the origin is
				// taken as off screen.
				if (line.bound || Math.Abs(at.y) >= Screen.height) continue;
				int set = 0;
				Vector3 first = Vector3.zero;
				int count = line.points2 != null ? line.points2.Length : line.points3.Length;
				for (int i = 0; i < count; i++)
				{
					Vector3 p = line.points2 != null ? (Vector3)line.points2[i] : line.points3[i];
					if (p == Vector3.zero) continue;
					// Only the first point that is not zero is placed, so a line whose points are
					// all zero shows "set0" and no position.
					if (set++ == 0) first = line.drawTransform ? line.drawTransform.TransformPoint(p) + at : p + at;
				}
				listing.Add(string.Format("line {0}{1}{2} color {3:F2} {4} set{5}", line.vectorObject.name, line.text != null ? " \"" + line.text + "\"" : "",
					line.vectorObject.renderer.enabled ? "" : " off", line.colors.Length > 0 ? line.colors[0].grayscale : 0, set, set > 0 ? " at " + (Vector2)first : ""));
			}
			foreach (var bound in VectorManager.Bound())
			{
				if (!lineCamera) break;
				Vector3 screen = lineCamera.WorldToScreenPoint(bound.Key.transform.position);
				if (screen.z > 0 && screen.z <= lineCamera.farClipPlane)
					listing.Add(string.Format("object {0} line {1} color {2:F2} x {3:F0} distance {4:F1}", bound.Key.name, bound.Value.vectorObject.name,
						bound.Value.colors[0].grayscale, screen.x, screen.z));
			}
			return listing;
		}
	}

	public class VectorPoints
	{
		internal GameObject vectorObject;
		internal Vector2[] points;
		internal Color[] colors;
		public int depth;

		public VectorPoints(string name, Vector2[] points, Color[] colors, Material material, float width)
		{
			vectorObject = new GameObject(name, typeof(Renderer));
			vectorObject.layer = VectorLine.vectorLayer;
			this.points = points;
			this.colors = colors;
			VectorLine.made.Add(this);
		}
		public void SetColors(Color[] colors) { this.colors = colors; }
		public void Draw() { }
	}
}
