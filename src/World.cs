using UnityEngine;

public class World : MonoBehaviour {

	public GameObject player;

	public float levelEndAhead = 50f;
	public float groundAhead = 100f;
	public float pieceWidth = 20f;
	public int pieceSteps = 4;

	private float _minHeight = 0f;
	private float _maxHeight = 0f;
	private float _laidUntil;

	void Start () {
		_laidUntil = player.transform.position.x - pieceWidth;
	}

	// Lays the ground ahead of the train as it goes.
	void Update () {
		while(_laidUntil < player.transform.position.x + groundAhead) {
			layGround(_laidUntil);
			_laidUntil += pieceWidth;
		}
	}

	// One piece: its foot at the lowest height, its top within the terrain heights.
	private void layGround(float x) {
		Vector3[] outline = new Vector3[pieceSteps + 3];
		outline[0] = new Vector3(x, _minHeight, 0f);
		for(int i = 0; i <= pieceSteps; i++) {
			float px = x + pieceWidth * i / pieceSteps;
			outline[i + 1] = new Vector3(px, _minHeight + (_maxHeight - _minHeight) * (0.5f + 0.5f * Mathf.Sin(px * 0.05f)), 0f);
		}
		outline[pieceSteps + 2] = new Vector3(x + pieceWidth, _minHeight, 0f);

		Mesh mesh = new Mesh();
		mesh.vertices = outline;
		mesh.triangles = Triangulator.TriangulatePolygon(outline);

		GameObject piece = new GameObject("Ground");
		piece.transform.SetParent(transform);
		piece.AddComponent<MeshFilter>().mesh = mesh;
		piece.AddComponent<MeshRenderer>().sharedMaterial = renderer.material;
		piece.AddComponent<Collider2D>();
	}

	public void setTerrainHeights(float min, float max) {
		_minHeight = min;
		_maxHeight = max;
	}

	public void setGroundMaterial(string res) {
		renderer.material.mainTexture = (Texture2D)Resources.Load(res, typeof(Texture2D));
	}

	public void createLevelEndZone() {
		Vector3 pos = player.transform.position + new Vector3(levelEndAhead, 0f, 0f);
		GameObject zone = Instantiate(Resources.Load("LevelEnd"), pos, Quaternion.identity) as GameObject;
		zone.GetComponent<LevelEnd>().owner = Level.current().gameObject;
	}
}
