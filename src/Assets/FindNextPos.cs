/// <summary>
/// Pos(n) walks a square spiral counter-clockwise out from (0,0), with legs of 1, 1, 2, 2, 3, 3
/// cells and so on, and leaves the nth cell in posX and posY: n=2 gives (1,0), n=3 (1,1), n=4
/// (0,1); n of 1 or less stays at (0,0).
/// </summary>
public static class FindNextPos
{
    public static int posX = 0;
    public static int posY = 0;

    public static void Pos(int n)
    {
        posX = 0;
        posY = 0;
        int dx = 1;
        int dy = 0;
        int length = 1;
        int step = 0;
        for (int i = 1; i < n; i++)
        {
            posX += dx;
            posY += dy;
            step++;
            if (step == length)
            {
                step = 0;
                int turn = dx;
                dx = -dy;
                dy = turn;
                if (dy == 0) length++;
            }
        }
    }
}
