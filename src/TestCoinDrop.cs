/*
 * On each left click, spawns ten gold coins at the clicked world point and releases them with
 * velocities spread around a circle, using the inspector's launch, gravity and absorb values.
 */
using IdleDefense;
using ralderix;
using UnityEngine;

public class TestCoinDrop : MonoBehaviour
{
    public A11Gold goldPrefab;
    public float v0x;
    public float v0y;
    public float g;
    public float absorbX;
    public float absorbY;

    // Use this for initialization
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            int count = 10;
            float angleInterval = 360f / count;
            float randAngle = MathUtils.random(0, 360);
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            for (int i = 0; i < count; i++)
            {
                A11Gold gold = Instantiate(goldPrefab);
                gold.absorbX = absorbX;
                gold.absorbY = absorbY;
                gold.g = g;
                // Coins are 36 degrees apart from a random start angle, plus up to 10 degrees of
                // jitter. For example, a start of 20 puts the fourth coin near 128 degrees, and
                // the sine of that angle sets its horizontal speed.
                float angle = randAngle + i * angleInterval + MathUtils.random(-10, 10);
                gold.startVx = v0x * MathUtils.sinDeg(angle);
                gold.startVy = v0y + MathUtils.random(0f, 2.5f);
                gold.mHeight = pos.y - 2 + MathUtils.cosDeg(angle) / 2.5f;
                gold.transform.position = new Vector3(pos.x, pos.y, gold.mHeight / 100);
                gold.release(0f, false);
            }
        }

    }
}
