// Stand-in for UnityEngine (the Unity engine is not here): Collider and BoxCollider. No physics: they keep
// their size, centre and enabled flag, which NGUI and the scripts read for touch areas.
namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_enabled = true;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isTrigger { get; set; }

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		internal override void CopyEngineStateFrom(Component original)
		{
			Collider c = (Collider)original;
			m_enabled = c.m_enabled;
			isTrigger = c.isTrigger;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// World-space box, from the transform's position and scale (rotation ignored).
		public override Bounds bounds
		{
			get
			{
				Vector3 c = transform.TransformPoint(center);
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
				return new Bounds(c, s);
			}
		}

		internal override void CopyEngineStateFrom(Component original)
		{
			base.CopyEngineStateFrom(original);
			BoxCollider b = (BoxCollider)original;
			center = b.center;
			size = b.size;
		}
	}
}
