/*
 * Keeps two fighters in frame by resizing an orthographic Cinemachine lens according to their
 * distance, moving a shared midpoint object between them and sliding two child wall objects to the
 * edges of the view. Start caches the lens, the Midpoint and Walls scene objects and the starting
 * position. Both player transforms must be set, as Setup does, before isTrackingPlayers is turned
 * on, or Update fails on null. DefaultPosition returns the midpoint to the starting spot, and
 * WallsToggle turns the walls on or off.
 */
using UnityEngine;
using Cinemachine;

public class BattleCamera : MonoBehaviour
{
    CinemachineVirtualCamera _camera;
    Transform _transform;

    public bool isTrackingPlayers;

    public float defaultPositionX;
    public float defaultPositionY;

    [Space(10)]
    public Transform midpoint;

    public float distance; // Between the 2 Players

    public float defaultCameraSize;

    [Space(10)]
    public float highestYAxis;
    public bool lockedYAxis;

    [Space(10)]
    public float maxSize;
    public int increaseDistance;

    [Space(10)]
    public float minSize;
    public int decreaseDistance;

    [Space(10)]
    public Transform p1Transform;
    public Transform p2Transform;

    public GameObject walls;
    public GameObject leftWall;
    public GameObject rightWall;

    public Transform leftWallTransform;
    public Transform rightWallTransform;

    // Start is called before the first frame update
    void Start()
    {
        // Children 0, 1 and 2 must be the virtual camera, the left wall and the right wall, in
        // that order.
        _camera = gameObject.transform.GetChild(0).GetComponent<CinemachineVirtualCamera>();
        _transform = GetComponent<Transform>();
        midpoint = GameObject.Find("Midpoint").transform;
        walls = GameObject.Find("Walls");

        defaultPositionX = _transform.position.x;
        defaultPositionY = _transform.position.y;
        leftWall = gameObject.transform.GetChild(1).gameObject;
        rightWall = gameObject.transform.GetChild(2).gameObject;

        leftWallTransform = leftWall.transform;
        rightWallTransform = rightWall.transform;

        _camera.m_Lens.OrthographicSize = defaultCameraSize;
    }

    // Update is called once per frame
    void Update()
    {
        if (isTrackingPlayers == true)
        {
            distance = Vector2.Distance(p1Transform.position, p2Transform.position);

            // Zooms out one size unit per unit of distance beyond increaseDistance: with a default
            // size of 5, increaseDistance 8 and a distance of 10, the size becomes 7, clamped to
            // maxSize. The second test lets the size come back down from the maximum while the
            // players close in but are still beyond increaseDistance.
            if (distance >= increaseDistance && (_camera.m_Lens.OrthographicSize < maxSize || defaultCameraSize + (distance - increaseDistance) < maxSize))
            {
                _camera.m_Lens.OrthographicSize = defaultCameraSize + (distance - increaseDistance);
                if (_camera.m_Lens.OrthographicSize > maxSize)
                {
                    _camera.m_Lens.OrthographicSize = maxSize;
                }
            }
            else if (distance <= decreaseDistance)
            {
                // Mirrors the zoom-out: with a default size of 5, decreaseDistance 4 and a
                // distance of 2, the size becomes 3, clamped to minSize. Distances between the two
                // thresholds leave the size unchanged.
                if (_camera.m_Lens.OrthographicSize > minSize || defaultCameraSize - (decreaseDistance - distance) > minSize)
                {
                    _camera.m_Lens.OrthographicSize = defaultCameraSize - (decreaseDistance - distance);
                    if (_camera.m_Lens.OrthographicSize < minSize)
                    {
                        _camera.m_Lens.OrthographicSize = minSize;
                    }
                }
            }

            // The camera height follows the higher fighter only once either fighter reaches y 3,
            // sitting 1 below that fighter at minimum zoom, 3 below at maximum and 2 below in
            // between. The size tests use exact equality, which the clamps meet by assigning
            // minSize or maxSize.
            if (lockedYAxis)
            {
                highestYAxis = 0;
            }
            else if (p1Transform.position.y >= 3 || p2Transform.position.y >= 3)
            {
                if (_camera.m_Lens.OrthographicSize == minSize) 
                {
                    if (p1Transform.position.y >= p2Transform.position.y)
                    {
                        highestYAxis = p1Transform.position.y - 1;
                    }
                    else
                    {
                        highestYAxis = p2Transform.position.y - 1;
                    }
                }
                else if (_camera.m_Lens.OrthographicSize == maxSize)
                {
                    if (p1Transform.position.y >= p2Transform.position.y)
                    {
                        highestYAxis = p1Transform.position.y - 3;
                    }
                    else
                    {
                        highestYAxis = p2Transform.position.y - 3;
                    }
                }
                else
                {
                    if (p1Transform.position.y >= p2Transform.position.y)
                    {
                        highestYAxis = p1Transform.position.y - 2;
                    }
                    else
                    {
                        highestYAxis = p2Transform.position.y - 2;
                    }

                }
            }
            else
            {
                highestYAxis = 0;
            }
            
            
            // The x is the fighters' average and the y is the chosen height.
            midpoint.position = new Vector2((p1Transform.position.x + p2Transform.position.x) / 2,  highestYAxis);

            // Each wall sits 1.5 + 1.5 × size from the midpoint, so a size of 4 puts the walls 7.5
            // units to either side.
            leftWallTransform.position = new Vector2(midpoint.position.x - (1.5f + _camera.m_Lens.OrthographicSize * 1.5f), leftWallTransform.position.y);
            rightWallTransform.position = new Vector2(midpoint.position.x + (1.5f + _camera.m_Lens.OrthographicSize * 1.5f), leftWallTransform.position.y);
        }
    }

    /// <summary>
    /// The walls are re-read from children 1 and 2 only on the first round, while the player
    /// transforms are replaced on every call.
    /// </summary>
    public void Setup(GameObject p1, GameObject p2, bool firstRound)
    {
        if (firstRound == true)
        {
            leftWall = gameObject.transform.GetChild(1).gameObject;
            rightWall = gameObject.transform.GetChild(2).gameObject;
        }

        p1Transform = p1.GetComponent<Transform>();
        p2Transform = p2.GetComponent<Transform>();
    }

    public void WallsToggle(bool onOrOff = true)
    {
        leftWall.SetActive(onOrOff);
        rightWall.SetActive(onOrOff);
    }

    /// <summary>
    /// Moves only the midpoint back to the starting x and y; the lens size and the walls keep their
    /// last values.
    /// </summary>
    public void DefaultPosition()
    {
        midpoint.position = new Vector2(defaultPositionX, defaultPositionY);
    }
}
