using UnityEngine;
using TALNETRO;

public class PortalTicket : MonoBehaviour
{
    private bool awarded;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Candy" && !awarded)
        {
            // Awards one ticket at the ticket's screen position, taken from StarCamera. Destroy
            // takes effect at the end of the frame, so awarded keeps a second collider in the same
            // step from awarding twice.
            awarded = true;
            MainController.instance.WWGameManager.gameManager.AwardTickets(1, MainController.instance.StarCamera.WorldToScreenPoint(transform.position));
            Instantiate(MonoUtils.instance.ticketBubbleEffect, transform.position, transform.rotation);
            Destroy(gameObject);
        }
    }
}
