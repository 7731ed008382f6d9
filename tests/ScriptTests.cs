/*
 * Tests two shared helpers on a launched game: the event manager and the triangulator. The manager
 * tests register game objects for an event type by a method name, dispatch events, and then read
 * what each Receiver recorded and which warnings reached the engine log. The triangulator test
 * checks its output for a fixed point set, both for the Delaunay property and for total area.
 */
using UnityEngine;
using Xunit;

public class EventManagerTests : PlayTest {
	public class Receiver : MonoBehaviour {
		public List<string> got = new List<string>();
		/// <summary>
		/// Reached by the name OnPing given at registration; records each event's type.
		/// </summary>
		void OnPing(CustomEvent e) { got.Add(e.type); }
	}

	[Fact]
	public void DispatchReachesLiveActiveListeners() {
		EventManager events = EventManager.getInstance();
		GameObject a = new GameObject("A"), b = new GameObject("B");
		Receiver ra = a.AddComponent<Receiver>(), rb = b.AddComponent<Receiver>();
		Assert.True(events.addEventListener("ping", a, "OnPing"));
		Assert.True(events.addEventListener("ping", b, "OnPing"));
		// Dispatch skips a listener whose object is inactive.
		b.SetActive(false);
		events.dispatchEvent(new CustomEvent("ping"));
		Assert.Equal(new[] { "ping" }, ra.got);
		Assert.Empty(rb.got);
		Assert.True(events.removeEventListener("ping", a));
		b.SetActive(true);
		events.removeAllEventListeners(b);
		events.dispatchEvent(new CustomEvent("ping"));
		Assert.Single(ra.got);
		Assert.Empty(rb.got);
	}

	[Fact]
	public void RefusalsWarn() {
		EventManager events = EventManager.getInstance();
		GameObject a = new GameObject("A");
		// Cleared so that only the lines from the calls below remain.
		Engine.log.Clear();
		// A null listener and a null event name give the same warning, and a duplicate warns and
		// returns false. Removing an unregistered event returns false without a line, and
		// dispatching an event with no listeners warns.
		Assert.False(events.addEventListener("ping", null, "OnPing"));
		Assert.False(events.addEventListener(null, a, "OnPing"));
		Assert.True(events.addEventListener("ping", a, "OnPing"));
		Assert.False(events.addEventListener("ping", a, "OnPing"));
		Assert.False(events.removeEventListener("pong", a));
		events.dispatchEvent(new CustomEvent("pong"));
		Assert.Equal(new[] {
			"Warning: Event Manager: AddListener failed due to no listener or event name specified.",
			"Warning: Event Manager: AddListener failed due to no listener or event name specified.",
			"Warning: Event Manager: Listener: A is already in list for event: ping",
			"Warning: Event Manager: Event \"pong\" triggered has no listeners!",
		}, Engine.log);
	}

	[Fact]
	public void SceneLoadDropsDeadListeners() {
		EventManager events = EventManager.getInstance();
		events.addEventListener("ping", new GameObject("A"), "OnPing");
		// Choosing the level drops A, so the dispatch reaches no one.
		Do("click Start", "click Level0", "click Train0");
		Engine.log.Clear();
		events.dispatchEvent(new CustomEvent("ping"));
		Assert.Equal(new[] { "Event Manager: Event ping dispatched to 0 listeners." }, Engine.log);
	}
}

public class TriangulatorTests {
	[Fact]
	public void TrianglesAreDelaunayIndexTriples() {
		// Four outline points and one inside at (2, 2) give 4 triangles and 12 indices; by the
		// shoelace formula the outline's area is (0 + 20 + 26 + 0) / 2 = 23.
		Vector3[] p = { new Vector3(0f, 0f), new Vector3(5f, 0f), new Vector3(6f, 4f), new Vector3(1f, 5f), new Vector3(2f, 2f) };
		int[] t = Triangulator.TriangulatePolygon(p);
		Assert.Equal(12, t.Length);
		Assert.All(t, i => Assert.InRange(i, 0, p.Length - 1));
		float area = 0f;
		for(int i = 0; i < t.Length; i += 3) {
			Vector3 a = p[t[i]], b = p[t[i + 1]], c = p[t[i + 2]];
			area += Mathf.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2f;
			foreach(Vector3 d in p) {
				float ax = a.x - d.x, ay = a.y - d.y, bx = b.x - d.x, by = b.y - d.y, cx = c.x - d.x, cy = c.y - d.y;
				// In-circle determinant of d against triangle abc. Its sign flips with the
				// winding, which orient supplies, so the product is positive only when d lies
				// strictly inside the circumcircle. The 1e-3 slack lets the triangle's own corners
				// and points on the circle pass.
				float det = (ax * ax + ay * ay) * (bx * cy - cx * by) - (bx * bx + by * by) * (ax * cy - cx * ay) + (cx * cx + cy * cy) * (ax * by - bx * ay);
				float orient = (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
				Assert.True(det * Math.Sign(orient) <= 1e-3f, "a point lies inside a circumcircle");
			}
		}
		Assert.Equal(23f, area, 0.001f);
	}
}
