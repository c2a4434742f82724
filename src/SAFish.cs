/*
 * Moves a fish between randomly chosen waypoints and turns it half around before it heads the
 * other way. OnEnable places it on the first waypoint and calls StartFish, which picks a target
 * and decides whether to turn or to move. Update then either translates the fish toward that
 * target or rotates it, and picks the next target when it arrives. The flags enable, isMoving and
 * isRotating are shared by these methods, and moving and rotating are never set together; StopFish
 * clears all three.
 */
using UnityEngine;

public class SAFish : MonoBehaviour
{
    public Transform[] wayPonits;
    /// <summary>
    /// 正在旋转的标志
    /// </summary>
    private bool isRotating = false;
    /// <summary>
    /// 强制停止在旋转
    /// </summary>
    private bool forceStopAfterRotating;

    private bool isMoving = true;

    public bool enable = true;
    /// <summary>
    /// 是否需要自转(蝌蚪、临时)
    /// </summary>
    [Tooltip("是否需要自转")]
    public bool isNeedRotate = true;
    /// <summary>
    /// 速度
    /// </summary>
    [Range(0, 5)]
    [SerializeField]
    private float moveSpeed = 2f;
    /// <summary>
    /// 旋转速度
    /// </summary>
    [Range(0, 250)]
    [SerializeField]
    private float rotateSpeed = 200f;

    /// <summary>
    /// 方向
    /// </summary>
    private Vector3 direction = Vector3.zero;
    /// <summary>
    /// 旋转基础角度
    /// </summary>
    private float oriEulerY;
    /// <summary>
    /// 转向角度目标
    /// </summary>
    private float tarEulerY;
    /// <summary>
    /// 旋转极限接近角度
    /// </summary>
    private float limitAngle = 8;
    /// <summary>
    /// 当前路点索引
    /// </summary>
    private int curPathIndex;

	private void Reset()
	{
		// Runs when the component is added or reset in the editor, so each fish gets its own
		// speed, e.g. 2.4 units and 195 degrees per second.
		moveSpeed = Random.Range (1.2f,3);
		rotateSpeed = Random.Range (180f,220);
	}
    

    private void OnEnable()
    {
		if (wayPonits == null || wayPonits.Length == 0)
		{
			Debug.LogError("Null waypoints!");
		}

		enable = true;
		isMoving = true;
		isRotating = false;
		// The fish always restarts from the first waypoint's pose, so the list needs at least one
		// entry.
		transform.position = wayPonits[0].position;
		transform.rotation = wayPonits[0].rotation;

        StartFish();
    }

	/// <summary>
	/// 开始
	/// </summary>
	public void StartFish()
	{
		// Draws indices until one differs from the current index. With fewer than two waypoints
		// the first draw is kept, because no other index exists. Random.Range with int bounds
		// excludes the upper bound, so the index stays inside the array.
		int oldPathIndex = curPathIndex;
		while (true) 
		{
			curPathIndex = Random.Range (0, wayPonits.Length);
			if (curPathIndex != oldPathIndex || wayPonits.Length < 2) 
			{
				break;
			}
		}
		if (curPathIndex >= wayPonits.Length)
		{
			curPathIndex = 0;
		}

		// A yaw near 0 with the target to the right, or a yaw near 180 with the target to the
		// left, counts as facing away, so the fish turns 180 degrees first. For example, at x 1
		// with yaw 0 and a target at x 3, tarEulerY becomes 180.
		if ((transform.position.x < wayPonits[curPathIndex].position.x && Mathf.Abs(transform.localEulerAngles.y) < 5f) || 
			(transform.position.x > wayPonits[curPathIndex].position.x && Mathf.Abs(Mathf.Abs(transform.localEulerAngles.y) - 180) < 5f))
		{
			isRotating = true;
			isMoving = false;
			oriEulerY = transform.localEulerAngles.y;
			tarEulerY = oriEulerY + 180;
		}
		else
		{
			// Otherwise the fish heads straight for the target without turning.
			direction = (wayPonits[curPathIndex].position - transform.position).normalized;
			isMoving = true;
			isRotating = false;
		}

		enable = true;
	}

	public void StopFish()
	{
		enable = false;
		isMoving = false;
		isRotating = false;
	}

	void Update()
	{
		if (!enable)
		{
			return;
		}
        //移动
        if (isMoving)
        {
			var distant = Vector3.Distance(transform.position, wayPonits[curPathIndex].position);
			// The direction is recomputed every frame, so the fish keeps steering toward the
			// waypoint even if something else moved it.
			direction = (wayPonits[curPathIndex].position - transform.position).normalized;
            // Within 0.5 units the waypoint counts as reached. That frame is spent choosing the
            // next target, and the fish does not move.
            if (distant <= 0.5f)//到当前点
            {
				int oldPathIndex = curPathIndex;
				while (true) 
				{
					curPathIndex = Random.Range (0, wayPonits.Length);
					if (curPathIndex != oldPathIndex || wayPonits.Length < 2) 
					{
						break;
					}
				}

                if (curPathIndex >= wayPonits.Length)
                {
                    curPathIndex = 0;
                }

				if (Mathf.Abs (transform.localEulerAngles.y) > 180)
				{
					transform.localEulerAngles -= new Vector3 (0, 360, 0);
				}
				if (System.Math.Abs (transform.localEulerAngles.y) < -180)
				{
					transform.localEulerAngles += new Vector3 (0, 360, 0);
				}


				// Same turn-or-go rule as in StartFish, checked after each arrival.
				if (transform.position.x < wayPonits [curPathIndex].position.x && Mathf.Abs (transform.localEulerAngles.y) < 5f)
				{
					isRotating = true;
					isMoving = false;
					oriEulerY = transform.localEulerAngles.y;
					tarEulerY = oriEulerY + 180;
				} 
				else if (transform.position.x > wayPonits [curPathIndex].position.x  && Mathf.Abs (Mathf.Abs (transform.localEulerAngles.y) - 180) < 5f) {
					isRotating = true;
					isMoving = false;
					oriEulerY = transform.localEulerAngles.y;
					tarEulerY = oriEulerY + 180;
				} 
				else
				{
					direction = (wayPonits[curPathIndex].position - transform.position).normalized;
				}
				return;
            }

            // Moves moveSpeed units per second in world space, whatever the fish's own rotation
            // is.
            transform.Translate(direction * Time.deltaTime * (moveSpeed), Space.World);
        }

		//旋转
		if (isRotating)
        {
			// This is the distance left to the target yaw. For example, turning from 0 to 180 at
			// rotateSpeed 200 ends once the yaw passes 172, about 0.86 seconds later.
			var angle = Mathf.Abs(Mathf.Abs(tarEulerY) - transform.localEulerAngles.y);

			// With isNeedRotate off, the turn completes in a single frame.
			if (angle < limitAngle || !isNeedRotate)
			{
				// Snapping to tarEulerY removes the up to 8 degrees left over, so the yaw lands
				// exactly on the value that the 5-degree checks compare against.
				transform.localEulerAngles = new Vector3(0,tarEulerY,0);
				direction = (wayPonits[curPathIndex].position - transform.position).normalized;
				isRotating = false;
				isMoving = true;
				//如果在等待强制停止
				if (forceStopAfterRotating)
				{
					enable = false;
					isMoving = false;
					isRotating = false;
					forceStopAfterRotating = false;
				}
			}
			else
			{
				// Turns rotateSpeed degrees per second about the fish's up axis, always in the
				// same direction.
				transform.Rotate(transform.up, Time.deltaTime * (rotateSpeed), Space.World);
			}
        }
    }
}
