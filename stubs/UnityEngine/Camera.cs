// Plain stand-in for the Unity engine's camera: a perspective projection from fieldOfView, the
// screen's aspect and the clip planes, or one that was set; nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000;
		bool customProjection;
		Matrix4x4 projection;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.objects)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.camera is Camera cam && cam.enabled) return cam;
				return null;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection) return projection;
				float f = 1 / (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2), near = nearClipPlane, far = farClipPlane;
				Matrix4x4 m = new Matrix4x4();
				m.m00 = f / ((float)Screen.width / Screen.height);
				m.m11 = f;
				m.m22 = -(far + near) / (far - near);
				m.m23 = -2 * far * near / (far - near);
				m.m32 = -1;
				return m;
			}
			set { projection = value; customProjection = true; }
		}

		public void ResetProjectionMatrix() { customProjection = false; }

		// Pixels from the bottom left; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Matrix4x4 m = projectionMatrix;
			// The projection works in view space, which looks down -z.
			float w = v.z;
			float x = (m.m00 * v.x - m.m02 * v.z) / w, y = (m.m11 * v.y - m.m12 * v.z) / w;
			return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Matrix4x4 m = projectionMatrix;
			float z = position.z;
			float x = position.x / Screen.width * 2 - 1, y = position.y / Screen.height * 2 - 1;
			Vector3 v = new Vector3((x * z + m.m02 * z) / m.m00, (y * z + m.m12 * z) / m.m11, z);
			return transform.position + transform.rotation * v;
		}
	}
}
