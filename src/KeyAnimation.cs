/*
 * Cycles an Image through the sprite list, moving one frame every 1/m_speed seconds and wrapping
 * back to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class KeyAnimation : MonoBehaviour
{
   [SerializeField] private Sprite[] m_sprites;
   [SerializeField] private float m_speed;
   private Image m_image;
   private float m_elapsed;
   private int m_index;


   private void Awake()
   {
       m_image = GetComponent<Image>();
   }

    private void Update()
    {
        m_elapsed += Time.deltaTime;
        // Example: a speed of 4 advances every 0.25 s; time past the threshold is dropped when the
        // counter resets to zero.
        if (m_elapsed >= (1 / m_speed))
        {
            m_elapsed = 0;
            m_index++;
            if(m_index >= m_sprites.Length)
            {
                m_index = 0;
            }
            m_image.sprite = m_sprites[m_index];
        }
    }

}
