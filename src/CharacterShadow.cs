using UnityEngine;

public class CharacterShadow : MonoBehaviour
{
    private Animator _animator;
    private Rigidbody2D _rigidbody;
    private Transform _transform;

    private Transform groundCheck;

    public int defaultSize;

    public float distance;

    private float defaultY;

    public int isCrouching;

    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponent<Animator>();
        _rigidbody = GetComponent<Rigidbody2D>();
        _transform = GetComponent<Transform>();

        // Child 1 of the shared parent is the fighter's ground check; reordering siblings breaks the
        // distance reading.
        groundCheck = _transform.parent.GetChild(1);

        defaultY = _transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        // Because the shadow is pinned to its starting height, this distance grows as the fighter
        // rises.
        distance = Vector2.Distance(_transform.position, groundCheck.position);

        // The size drops one step per 2.5 units, so defaultSize 4 at distance 5 gives 2, plus 1
        // while crouching.
        _animator.SetInteger("ShadowSize" , (defaultSize - (int)(distance / 2.5)) + isCrouching);


        // Keeps the shadow on the ground line whatever the parent or rigidbody does to it.
        _transform.position = new Vector2(_transform.position.x, defaultY);
    }

    public void CrouchUpdate(bool crouching = true)
    {
        if (crouching == true)
        {
            isCrouching = 1;
        }
        else
        {
            isCrouching = 0;
        }
    }

    public void BecomeInvisible()
    {
        // Alpha 0 hides the sprite while it keeps running and animating.
        GetComponent<SpriteRenderer>().color = new Color(0f, 0f, 0f, 0f);
    }
}
