// Stand-in for the Unity engine's physics, not Unity itself: flat ground at y = 0, axis-aligned boxes,
// bodies driven by their wheels that turn about up and never roll. Only the members the game's scripts
// and the example call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1f, drag;
		public Vector3 velocity, centerOfMass;
		Vector3 force;
		float torque;
		List<Collider> triggers = new List<Collider> ();

		public void AddForce (Vector3 force) => this.force += force;
		/// <summary>
		/// The position is ignored, so no torque arises; Unity's AddForceAtPosition also turns the
		/// body when the point is off its centre of mass.
		/// </summary>
		public void AddForceAtPosition (Vector3 force, Vector3 position) => AddForce (force);
		/// <summary>
		/// Keeps only the y part, as the body here turns only about up.
		/// </summary>
		public void AddRelativeTorque (Vector3 torque) => this.torque += torque.y;

		internal void Step (float dt)
		{
			var wheels = Engine.All<WheelCollider> ().Where (w => w.transform.root == transform).ToList ();
			float brake = 0f;
			foreach (var wheel in wheels)
			{
				if (wheel.GetGroundHit (out _))
				{
					force += transform.forward * wheel.motorTorque / wheel.radius;
				}
				brake += wheel.brakeTorque / wheel.radius;
			}
			velocity += force / mass * dt;
			float along = Vector3.Dot (velocity, transform.forward);
			float braked = Math.Max (0f, Math.Abs (along) - brake / mass * dt) * Math.Sign (along) * (1f - drag * dt);

			// Steered wheels turn the body at speed * tan(steer) / wheelbase; the tyres grip, so the body
			// moves along its new heading.
			float rate = torque / mass * dt;
			var steered = wheels.Where (w => w.steerAngle != 0f).ToList ();
			if (steered.Count > 0)
			{
				float wheelbase = wheels.Max (w => w.transform.localPosition.z) - wheels.Min (w => w.transform.localPosition.z);
				rate += braked * steered.Average (w => MathF.Tan (w.steerAngle * Mathf.Deg2Rad)) / wheelbase;
			}
			var turn = Quaternion.AngleAxis (rate * dt * Mathf.Rad2Deg, Vector3.up);
			transform.rotation = turn * transform.rotation;
			velocity = transform.forward * braked + Vector3.up * velocity.y * (1f - drag * dt);

			var last = transform.position;
			var position = last + velocity * dt;
			if (position.y < 0f)
			{
				position.y = 0f;
				velocity.y = 0f;
			}
			transform.position = position;
			force = Vector3.zero;
			torque = 0f;

			var box = GetComponent<BoxCollider> ();
			var inside = new List<Collider> ();
			foreach (var other in Engine.All<BoxCollider> ().Where (b => b.transform.root != transform && box.Overlaps (b)))
			{
				if (other.isTrigger)
				{
					inside.Add (other);
					// No OnTriggerEnter is ever sent, and the trigger's own object gets nothing;
					// Unity sends OnTriggerEnter on entry, to both objects.
					Message ("OnTriggerStay", other);
					continue;
				}
				var otherBody = other.transform.root.GetComponent<Rigidbody> ();
				var contact = new ContactPoint { thisCollider = box };
				// Sent on each step the boxes overlap, and only to this body's object; Unity sends
				// OnCollisionEnter once when contact begins, to both objects.
				Message ("OnCollisionEnter", new Collision { contacts = new[] { contact }, relativeVelocity = velocity - (otherBody ? otherBody.velocity : Vector3.zero) });
				transform.position = last;
				velocity = Vector3.zero;
			}
			foreach (var left in triggers.Except (inside))
			{
				Message ("OnTriggerExit", left);
			}
			triggers = inside;
		}

		void Message (string message, object argument)
		{
			foreach (var behaviour in gameObject.components.OfType<MonoBehaviour> ())
			{
				Engine.Send (behaviour, message, argument);
			}
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;
	}

	// A box of this size around its transform's position, never turned.
	public class BoxCollider : Collider
	{
		public Vector3 size;

		internal bool Overlaps (BoxCollider other)
		{
			var distance = transform.position - other.transform.position;
			var reach = (size + other.size) / 2f;
			return Math.Abs (distance.x) < reach.x && Math.Abs (distance.y) < reach.y && Math.Abs (distance.z) < reach.z;
		}
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point, normal;
	}

	public class WheelCollider : Collider
	{
		public float radius = 0.5f, suspensionDistance = 0.1f, motorTorque, brakeTorque, steerAngle;
		public WheelFrictionCurve sidewaysFriction;

		public bool GetGroundHit (out WheelHit hit)
		{
			var centre = transform.position;
			bool grounded = centre.y - radius - suspensionDistance <= 0f;
			hit = grounded ? new WheelHit { point = new Vector3 (centre.x, 0f, centre.z), normal = Vector3.up } : default;
			return grounded;
		}

		public void GetWorldPose (out Vector3 pos, out Quaternion quat)
		{
			pos = transform.position;
			quat = transform.rotation * Quaternion.AngleAxis (steerAngle, Vector3.up);
		}
	}

	public struct ContactPoint
	{
		public Collider thisCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit
	{
		public Collider collider;
	}

	public static class Physics
	{
		internal static void Step ()
		{
			foreach (var body in Engine.All<Rigidbody> ())
			{
				body.Step (Time.deltaTime);
			}
		}

		// Hits the nearest solid box along the ray; a box that holds the origin is not hit.
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			float nearest = maxDistance;
			foreach (var box in Engine.All<BoxCollider> ().Where (b => !b.isTrigger))
			{
				float near = 0f, far = nearest;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					float low = box.transform.position[i] - box.size[i] / 2f - origin[i];
					float high = low + box.size[i];
					if (direction[i] == 0f)
					{
						far = low > 0f || high < 0f ? -1f : far;
						continue;
					}
					near = Math.Max (near, Math.Min (low / direction[i], high / direction[i]));
					far = Math.Min (far, Math.Max (low / direction[i], high / direction[i]));
				}
				if (near > 0f && near <= far)
				{
					nearest = near;
					hitInfo.collider = box;
				}
			}
			return hitInfo.collider;
		}
	}
}
