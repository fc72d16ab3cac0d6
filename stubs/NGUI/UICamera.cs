// Stand-in for NGUI's UICamera: the game has no NGUI widgets here, so nothing is under a finger.
public static class UICamera
{
    public static bool isOverUI => false;
}
