using UnityEngine;
using TALNETRO;

public class PortalTicket : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Candy")
        {
            // Awards one ticket at the ticket's screen position, taken from StarCamera. Destroying
            // the ticket keeps it from awarding twice.
            MainController.instance.WWGameManager.gameManager.AwardTickets(1, MainController.instance.StarCamera.WorldToScreenPoint(transform.position));
            Instantiate(MonoUtils.instance.ticketBubbleEffect, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
