// Stand-in for the Standard Assets' MouseOrbit script: keeps the camera behind and above its target.
namespace UnityEngine
{
	public class MouseOrbit : MonoBehaviour
	{
		public Transform target;
		public float distance = 10.0f;
		public float height = 5.0f;

		void LateUpdate()
		{
			if (target)
				transform.position = target.position + new Vector3(0, height, -distance);
		}
	}
}
