// Stand-in for UnityEngine's 2D colliders. There is no physics: Collider2D.Touch stands in for two
// trigger colliders meeting, sending OnTriggerEnter2D to each object's scripts with the other's collider.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public static void Touch(GameObject a, GameObject b)
        {
            a.SendMessage("OnTriggerEnter2D", b.GetComponent<Collider2D>());
            b.SendMessage("OnTriggerEnter2D", a.GetComponent<Collider2D>());
        }
    }
}
