/*
 * Walks a unit in a straight line toward the point given to MoveTo at speed per second of game
 * time until StopAgent is called; a positive moveTime counts Updates down and ends the walk when
 * it reaches zero.
 */
using UnityEngine;

public enum Typemvt
{
    idle,
    movetocenter,
    movingtocenter,
    movetotarget,
    movingtotarget,
    attacking
}

public class ControlUnit : MonoBehaviour
{
    public int life = 45;
    public int type = 1;
    public Typemvt mvt = Typemvt.idle;
    public bool attacked = false;
    public int moveTime = 0;
    public float speed = 20;
    Vector3 destination;
    bool walking = false;

    public void MoveTo(float x, float z)
    {
        destination = new Vector3(x, transform.position.y, z);
        walking = true;
    }

    public void StopAgent()
    {
        walking = false;
    }

    void Update()
    {
        if (walking) transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        // moveTime counts frames, not seconds: 60 stops the walk after 60 Updates, about one
        // second at the loop's pace.
        if (moveTime > 0)
        {
            moveTime -= 1;
            if (moveTime == 0) StopAgent();
        }
    }
}
