/*
 * Draws an aiming guide: a row of pooled dot objects that drift forward from a start point along a
 * horizontal aim direction, plus one end marker. Awake builds the pool once. Aiming records the
 * arrow position and requests the AIMMING state, and UpdateAimDirection can steer at any time.
 * While aiming, each frame sphere-casts against the wall, wall_far and enemy layers, hides the
 * dots beyond the contact and moves the end marker there. The DISABLE state hides everything, and
 * OnEnable forces that state.
 */
using UnityEngine;

public class N5GuideLine : LsState<N5GuideLine.State>
{
	public enum State
	{
		DISABLE,
		AIMMING,
		END
	}

	public Transform transformArrow;

	public GameObject prefabDot;

	public GameObject prefabDotEnd;

	private GameObject endObject;

	private GameObject[] arrayGameObjectDot;

	private Transform[] arrayTransformDot;

	/// <summary>
	/// Distance of each dot from startPosition along the aim; it is advanced every frame and
	/// wrapped back to 0 once it passes lineLength.
	/// </summary>
	private float[] arrayDistanceDot;

	/// <summary>
	/// Spacing of the starting dot layout, set in Awake as lineLength / numberOfDot. With the field
	/// defaults this is 20 / 10 = 2, so the dots start at 0, 2, ..., 18.
	/// </summary>
	private float dotDistanceBetween;

	public int numberOfDot = 10;

	public float lineLength = 20f;

	public float lengthBetweenDot = 1f;

	public float dotSpeedPerSecond = 5f;

	public float maxScale = 1f;

	public float minScale = 0.5f;

	private int layerMask;

	private Vector3 startPosition;

	private Vector3 aimDirection;

	public float aimAngle;

	private void Awake()
	{
		// The pool is sized from numberOfDot at Awake, and the AIMMING loops index by numberOfDot,
		// so numberOfDot must not grow after Awake.
		arrayGameObjectDot = new GameObject[numberOfDot];
		arrayTransformDot = new Transform[numberOfDot];
		arrayDistanceDot = new float[numberOfDot];
		for (int i = 0; i < numberOfDot; i++)
		{
			GameObject gameObject = Object.Instantiate(prefabDot);
			arrayGameObjectDot[i] = gameObject;
			arrayTransformDot[i] = gameObject.transform;
			arrayTransformDot[i].SetParent(base.transform);
			gameObject.SetActive(value: false);
			gameObject.transform.localScale = new Vector3(N5Config.Static.unitRadius * 0.5f, 0.1f, N5Config.Static.unitRadius * 0.5f);
		}
		endObject = Object.Instantiate(prefabDotEnd);
		endObject.transform.SetParent(base.transform);
		dotDistanceBetween = lineLength / (float)numberOfDot;
		// Bit mask of the three layers the sphere cast may hit; colliders on any other layer are
		// passed through.
		layerMask = 1 << LayerMask.NameToLayer("wall");
		layerMask |= 1 << LayerMask.NameToLayer("wall_far");
		layerMask |= 1 << LayerMask.NameToLayer("enemy");
		endObject.transform.localScale = Vector3.one * N5Config.Static.unitRadius * 2f;
	}

	private void OnEnable()
	{
		// Stopping coroutines first drops any running state loop before forcing DISABLE, so a
		// re-enabled guide starts hidden.
		StopAllCoroutines();
		Goto(State.DISABLE);
	}

	private void Update()
	{
	}

	public void Aiming()
	{
		// The start point is captured only here, so moving the arrow during aiming does not move
		// the line until Aiming is called again.
		startPosition = transformArrow.position;
		SetNextState(State.AIMMING);
	}

	public void UpdateAimDirection(float inDegree)
	{
		float maxGuideAngle = N5Config.Static.maxGuideAngle;
		if (inDegree > maxGuideAngle)
		{
			inDegree = maxGuideAngle;
		}
		else if (inDegree < 0f - maxGuideAngle)
		{
			inDegree = 0f - maxGuideAngle;
		}
		// The direction is built as (tan θ, 0, 1) and normalized, so θ is measured from +Z toward
		// +X on the ground plane. For example, 45° gives (1, 0, 1), which normalizes to about
		// (0.707, 0, 0.707).
		float tangent = Mathf.Tan(Mathf.Deg2Rad * inDegree);
		aimDirection = new Vector3(tangent, 0f, 1f);
		aimDirection = aimDirection.normalized;
	}

	public Vector3 GetCurrentAimDirection()
	{
		return aimDirection;
	}

	private System.Collections.IEnumerator DISABLE_STATE()
	{
		for (int index = 0; index < arrayTransformDot.Length; index++)
		{
			arrayGameObjectDot[index].gameObject.SetActive(value: false);
		}
		endObject.SetActive(value: false);
		// Idles here until the state changes, then hands over with NextState.
		while (m_State == State.DISABLE)
		{
			yield return null;
		}
		NextState();
	}

	private System.Collections.IEnumerator AIMMING_STATE()
	{
		for (int index = 0; index < numberOfDot; index++)
		{
			arrayTransformDot[index].gameObject.SetActive(value: true);
			// Each aiming session restarts the dots at evenly spaced distances.
			arrayDistanceDot[index] = index * dotDistanceBetween;
		}
		endObject.SetActive(value: true);
		float radius = N5Config.Static.unitRadius;
		while (m_State == State.AIMMING)
		{
			// The cast uses the unit radius, so the guide stops where a body of that size would
			// touch, not where a thin ray would.
			bool isHitted = Physics.SphereCast(startPosition, radius, aimDirection, out RaycastHit outHit, lineLength, layerMask);
			if (isHitted)
			{
				// The contact point is pushed out along the surface normal by one radius, which
				// gives the sphere's centre at the hit; the end marker is placed there.
				Vector3 wayPoint = outHit.point + outHit.normal * radius;
				Vector3 reflection = Vector3.Reflect(aimDirection, outHit.normal);
				float lengthRemain = lineLength - outHit.distance;
				// This equals outHit.distance - 1.5 * radius; dots nearer than that are placed and
				// the rest are hidden. For example, a hit at 8 with radius 1 gives 6.5, so the
				// dots at 0, 2, 4 and 6 show.
				float lengthFirst = lineLength - lengthRemain - radius * 1.5f;
				for (int i = 0; i < numberOfDot; i++)
				{
					GameObject gameObject = arrayTransformDot[i].gameObject;
					if (arrayDistanceDot[i] < lengthFirst)
					{
						if (!gameObject.activeSelf)
						{
							gameObject.SetActive(value: true);
						}
						arrayTransformDot[i].position = startPosition + arrayDistanceDot[i] * aimDirection;
					}
					else if (gameObject.activeSelf)
					{
						gameObject.SetActive(value: false);
					}
				}
				endObject.transform.position = wayPoint;
			}
			else
			{
				// Nothing was hit within lineLength, so every dot is shown at its distance and the
				// end marker goes to the full length.
				for (int j = 0; j < numberOfDot; j++)
				{
					Vector3 position = startPosition + arrayDistanceDot[j] * aimDirection;
					arrayTransformDot[j].position = position;
					if (!arrayGameObjectDot[j].activeSelf)
					{
						arrayGameObjectDot[j].SetActive(value: true);
					}
				}
				endObject.transform.position = startPosition + aimDirection * lineLength;
			}
			for (int k = 0; k < numberOfDot; k++)
			{
				// Scale shrinks linearly from maxScale to minScale with distance; with the
				// defaults, a dot at 10 of 20 gets 0.75. This overrides the scale set in Awake.
				arrayTransformDot[k].localScale = Vector3.one * Mathf.Lerp(maxScale, minScale, arrayDistanceDot[k] / lineLength);
				// The drift is frame-rate independent: at the default 5 units per second, a dot
				// travels from 0 to 20 and wraps in about 4 s.
				arrayDistanceDot[k] += dotSpeedPerSecond * Time.deltaTime;
				if (arrayDistanceDot[k] > lineLength)
				{
					arrayDistanceDot[k] = 0f;
				}
			}
			yield return null;
		}
		NextState();
	}
}
