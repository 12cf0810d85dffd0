// Stand-in for UnityEngine.Renderer and MeshRenderer: visibility and materials, with Unity's copy-on-access material.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[1];
		bool[] own = new bool[1];

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { Set(0, value, false); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = (Material[])value.Clone(); own = new bool[shared.Length]; }
		}

		// The first read gives this renderer its own copy of the material; later reads return that copy.
		public Material material
		{
			get { return Instance(0); }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[shared.Length];
				for(int i = 0; i < shared.Length; i++)
					result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		Material Instance(int i)
		{
			if(i >= shared.Length || shared[i] == null)
				return null;
			if(!own[i])
			{
				Material copy = new Material(shared[i]);
				copy.name = shared[i].name + " (Instance)";
				Set(i, copy, true);
			}
			return shared[i];
		}

		void Set(int i, Material m, bool isOwn)
		{
			if(i >= shared.Length)
			{
				System.Array.Resize(ref shared, i + 1);
				System.Array.Resize(ref own, i + 1);
			}
			shared[i] = m;
			own[i] = isOwn;
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
