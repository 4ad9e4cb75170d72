// Stand-in for the Unity engine: cameras, sprite renderers' bounds and simple 2D physics (gravity,
// velocity, bodies stopped by static colliders, and enter messages for overlapping colliders).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// The first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}
	}

	public class Renderer : Behaviour
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		/// <summary>
		/// The sprite's size in world units times the scale, centred on the position.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				if (sprite == null)
					return base.bounds;
				Vector3 size = sprite.bounds.size;
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
			}
		}
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public abstract Bounds bounds { get; }
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position + (Vector3)offset, new Vector3(Mathf.Abs(size.x * scale.x), Mathf.Abs(size.y * scale.y), 0f));
			}
		}
	}

	public class Collision2D
	{
		public Collider2D collider;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;

		public void AddForce(Vector2 force)
		{
			velocity += force * Time.fixedDeltaTime;
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		internal static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>
		/// One fixed step: bodies fall and move; colliders that start to overlap, one of them with a
		/// body, get OnTriggerEnter2D (either is a trigger) or OnCollisionEnter2D on both objects.
		/// </summary>
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
			{
				body.velocity += gravity * body.gravityScale * dt;
				body.transform.position += (Vector3)(body.velocity * dt);
			}
			Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
			HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
			List<(Collider2D, Collider2D)> entered = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null) || !Overlap(a.bounds, b.bounds))
						continue;
					touching.Add((a, b));
					if (!contacts.Contains((a, b)))
						entered.Add((a, b));
					if (!a.isTrigger && !b.isTrigger)
						Separate(a.attachedRigidbody == null ? b : a, a.attachedRigidbody == null ? a : b);
				}
			contacts = touching;
			foreach ((Collider2D a, Collider2D b) in entered)
			{
				if (a.isTrigger || b.isTrigger)
				{
					Engine.SendTo(a.gameObject, "OnTriggerEnter2D", b);
					Engine.SendTo(b.gameObject, "OnTriggerEnter2D", a);
				}
				else
				{
					Engine.SendTo(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
					Engine.SendTo(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
				}
			}
		}

		/// <summary>
		/// A body that runs into a collider without a body (the ground) is pushed back out along the
		/// shallower axis and stops moving along it.
		/// </summary>
		static void Separate(Collider2D mover, Collider2D solid)
		{
			if (solid.attachedRigidbody != null)
				return;
			Bounds a = mover.bounds, b = solid.bounds;
			float dx = (a.size.x + b.size.x) / 2 - Mathf.Abs(a.center.x - b.center.x);
			float dy = (a.size.y + b.size.y) / 2 - Mathf.Abs(a.center.y - b.center.y);
			Rigidbody2D body = mover.attachedRigidbody;
			Vector3 position = body.transform.position;
			if (dy < dx)
			{
				position.y += a.center.y > b.center.y ? dy : -dy;
				body.velocity = new Vector2(body.velocity.x, 0f);
			}
			else
			{
				position.x += a.center.x > b.center.x ? dx : -dx;
				body.velocity = new Vector2(0f, body.velocity.y);
			}
			body.transform.position = position;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return Mathf.Abs(a.center.x - b.center.x) * 2 < a.size.x + b.size.x && Mathf.Abs(a.center.y - b.center.y) * 2 < a.size.y + b.size.y;
		}
	}
}
