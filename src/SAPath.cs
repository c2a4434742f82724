/*
 * Patrols an object through a list of local-space points in a loop, turning it around when the
 * next point lies on its other side. Enabling the component targets its own transform and, if
 * isFree is set, starts Hover. For each point, Hover waits on RotateTo and then on MoveTo.
 * Disabling or destroying the component stops all of its coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAPath : MonoBehaviour
{
	[HideInInspector]
	public Transform moveObj;
	public Transform[] paths;
	public bool isFree = true;
	public float moveSpeed = 1f;
	public float rotateSpeed = 1f;

	void Start()
	{
	
	}

	void OnEnable()
	{
		moveObj = transform;
		StartSAPath ();
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}
	void OnDestroy()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// 开始
	/// </summary>
	public void StartSAPath()
	{
		if (isFree) 
		{
			StartCoroutine (Hover());
		}
	}

	public void StopSAPath()
	{
		StopAllCoroutines();
	}

	public IEnumerator Hover()
	{
		int i = 0;
		// Points are visited in order and the index wraps back to 0, so the loop ends only at a
		// null entry or when the list is empty.
		while (i < paths.Length)
		{
			if (paths[i] == null)
			{
				Debug.LogWarning("路径未填写完整，请补全！");
				break;
			}

			// Only the x offset decides facing: a positive value means the point lies to the
			// right.
			var moveDir =  paths[i].localPosition.x - moveObj.localPosition.x;	//0向右
			var curRotate =  (moveObj.localEulerAngles.y % (360)) + Time.deltaTime * moveSpeed;
			// Facing is read from the yaw wrapped to 0–360. At or above 180 with the point to the
			// right, or below 180 with it to the left, the object turns 180 degrees before moving.
			if ((moveDir > 0 && curRotate >= 180 && curRotate < 360)
				|| (moveDir < 0 && curRotate < 180 && curRotate >= 0))
			{
				yield return StartCoroutine(RotateTo(new Vector3 (0, 180, 0)));
			}
			yield return StartCoroutine(MoveTo(paths[i].localPosition));

			i++;
			if (i == paths.Length)
			{
				i = 0;
			}
		}
	}
	//移动
	public IEnumerator MoveTo(Vector3 targetPos)
	{
		// Finishes within 0.005 units of the target. Each step moves at most deltaTime times
		// moveSpeed.
		while (Mathf.Abs(Vector3.Distance(moveObj.transform.localPosition, targetPos)) > 0.005f)
		{
			moveObj.transform.localPosition = Vector3.MoveTowards(moveObj.transform.localPosition, targetPos, Time.deltaTime * moveSpeed);
			yield return new WaitForSeconds (0.01f);
		}
	}

	//旋转
	public IEnumerator RotateTo(Vector3 rotate)
	{
		float x = Mathf.Abs(rotate.x), y = Mathf.Abs(rotate.y), z = Mathf.Abs(rotate.z);
		float max = Mathf.Max(new float[] { x, y, z });
		// A zero rotation waits one frame; countDown is then 0, so no rotation is applied.
		if (max == 0)
		{
			yield return null;
		}

		float deltaX = 0, deltaY = 0, deltaZ = 0;
		if (rotate.x != 0)
		{
			// Each axis step is that axis divided by max, e.g. (0,180,0) gives deltaY = 1, so
			// rotateSpeed degrees are applied per frame.
			deltaX = rotate.x / max;
		}
		if (rotate.y != 0)
		{
			deltaY = rotate.y / max;
		}
		if (rotate.z != 0)
		{
			deltaZ = rotate.z / max;
		}

		// countDown starts at the largest axis angle in degrees, e.g. 180 with rotateSpeed 1 takes
		// 180 frames.
		float countDown = Mathf.Abs(max);
		while (countDown > 0)
		{
			// The last step is cut to what is left, so the turn ends on the given amount.
			float step = Mathf.Min(rotateSpeed, countDown);
			moveObj.transform.Rotate(new Vector3(step * deltaX, step * deltaY, step * deltaZ));
			countDown -= step;
			yield return null;
		}
	}
}
