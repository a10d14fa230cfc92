using UnityEngine;

/// <summary>
/// 퍼즐의 x, y를 담아서 index 위치를 비교하기 위해 사용
/// 사이즈가 변하는 퍼즐을 위해 width, height를 세이브 함
/// 
/// See also : Point.cs
/// </summary>
public class Coordinate
{
    /// <summary>
    /// 퍼즐의 가로 세로 사이즈
    /// </summary>
    public static int width = 5;
    public static int height = 5;

    /// <summary>
    /// coin 퍼즐 기준 2.655
    /// </summary>
    public static float size = 2.655f;

    /// <summary>
    /// 해당 point의 x, y가 width, height 범위 안에 있는지 확인.
    /// </summary>
    /// <param name="point">x, y의 값</param>
    /// <returns>false 시 조건값 초과</returns>
    public static bool Contains(Point point)
    {
        if (point.x < 0)
        {
            return false;
        }
        if (point.x >= width)
        {
            return false;
        }
        if (point.y < 0)
        {
            return false;
        }
        if (point.y >= height)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// index를 넘겨주면 x, y를 리턴함.
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public static Point IndexToPuzzle(int index)
    {
        // Row-major: with width 5, index 7 gives x 2, y 1.
        Point point;
        point.x = index % width;
        point.y = index / width;

        return point;
    }

    /// <summary>
    /// x, y를 넘겨주면 index를 리턴해줌
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public static int PuzzleToIndex(int x, int y)
    {
        // The inverse of IndexToPuzzle; valid only for points that pass Contains.
        return (x + y * width);
    }

    /// <summary>
    /// Point를 받아 x, y를 받아 index를 리턴해줌
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static int PuzzleToIndex(Point point)
    {
        return PuzzleToIndex(point.x, point.y);
    }

    /// <summary>
    /// 월드 좌표를 퍼즐 좌표로 변환 
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public static Point WorldToPuzzle(Vector3 position)
    {
        Point point;
        // Inverse of PuzzleToWorld; rounding snaps any position inside a cell to that cell's
        // index, and results may lie outside the grid.
        point.x = (int)Mathf.Round((position.x / size) + (width / 2.0f) - 0.5f);
        point.y = (int)Mathf.Round((position.y / size) + (height / 2.0f) - 0.5f);

        return point;
    }

    /// <summary>
    /// 퍼즐 위치에서 월드 좌표로
    /// 좌표계 변환
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public static Vector3 PuzzleToWorld(Point point)
    {
        return PuzzleToWorld(point.x, point.y);
    }

    /// <summary>
    /// 퍼즐 위치를 월드 좌표로 변환
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public static Vector3 PuzzleToWorld(float x, float y)
    {
        Vector3 pos = Vector3.zero;

        // Centres the grid on the origin: with width 5 and size 2.655, x 0 maps to (0 - 2.5 + 0.5)
        // * 2.655 = -5.31.
        pos.x = (x - (width / 2.0f) + 0.5f) * size;
        pos.y = (y - (height / 2.0f) + 0.5f) * size;
        pos.z = 0.0f;

        return pos;
    }
}
