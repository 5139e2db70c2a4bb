public class FindNextPos
{
    public static int posX;
    public static int posY;

    //Square of nombre Impair
    static int SqrNoImpar(int k)
    {
        return ((2 * k + 1) * (2 * k + 1));
    }

    //Find the ring of the number
    static int FindK(int n)
    {
        int k = 0;
        // (2k + 1)² <= n
        while (SqrNoImpar(k) <= n)
        {
            k++;
        }

        return k;
    }

    //Find the ring position of the number
    static int FindH(int n)
    {
        int k = FindK(n);
        return (8 * k + (n - SqrNoImpar(k)) + 1) % (8 * k);
    }

    //Get position in the ring
    static void Offset(int k, int h)
    {
        int m = (h / (2 * k));
        int n = (h - (m * 2 * k));

        switch (m)
        {
            case 0: // m = 0, 0 <= n <= 2k
                posX = posX;
                posY = posY + n;
                break;
            case 1: // m = 1, 0 <= n <= 2k
                posX = posX + n;
                posY = posY + 2 * k;
                break;
            case 2: // m = 2, 0 <= n <= 2k
                posX = posX + 2 * k;
                posY = posY + 2 * k - n;
                break;
            default: // m = 3, 0 <= n <= 2k
                posX = posX + 2 * k - n;
                posY = posY;
                break;
        }
    }

    //Get Position in the spiral
    public static void Pos(int n)
    {
        int k = FindK(n);
        int h = FindH(n);
        posX = -k;
        posY = -k;
        Offset(k, h);
    }
}
