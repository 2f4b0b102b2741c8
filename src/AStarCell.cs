/*
 * Stores a rectangular grid of values of any type, indexed by row then column, with bounds checks
 * on every single-cell read and write. CreateCell must run first; until then the size is 0x0, so
 * SetCell returns false and the getters return default(T). Clone resizes this grid to match the
 * source, then copies each value through the checked getter and setter.
 */
using UnityEngine;

public class AStarCell<T>
{
    #region 定義 

    private T[,]    m_CellSlot;

    private int     m_Rows;
    private int     m_Cols;

    #endregion


    #region 接口類 


    // constructor 

    public AStarCell()
    {
        Reset();
    }

    /// Copy constructor.
    private AStarCell(AStarCell<T> rhs)
    {

    }

    public void Reset()
    {
        m_CellSlot = null;
        m_Rows = 0;
        m_Cols = 0;
    }

    public bool CreateCell(int Rows, int Cols, T InitValue)
    {
        // Reset runs first, so a refused create leaves an empty 0x0 grid instead of the old one.
        Reset();

        // A zero count is refused. For example, CreateCell(0, 5, v) returns false and the grid
        // stays empty.
        if (Rows == 0 || Cols == 0)
        {
            return false;
        }

        m_Rows = Rows;
        m_Cols = Cols;

        m_CellSlot = new T[Rows, Cols];

        for (int i = 0; i < m_Rows; i++)
        {
            for (int j = 0; j < m_Cols; j++)
            {
                m_CellSlot[i, j] = InitValue;
            }
        }

        return true;
    }

    public int GetRows()    
    {
        return m_Rows;
    }

    public int GetCols()
    {
        return m_Cols;
    }

    public bool SetCell(int Row, int Col, T Value)
    {
        // For a 3x4 grid, SetCell(3, 0, v) fails because the valid rows are 0 to 2. A failed call
        // leaves the grid unchanged.
        if (Row < 0 || Row >= m_Rows
            || Col < 0 || Col >= m_Cols)
        {
            return false;
        }

        m_CellSlot[Row, Col] = Value;

        return true;
    }

    public void ResetCell(T Value)
    {
       for (int i = 0; i < m_Rows; i++)
        {
            for (int j = 0; j < m_Cols; j++) 
            {
                m_CellSlot[i, j] = Value;
            }
        }
    }

    public bool SetCell_Row(int Row, T [] Data)
    {
        if (Row < 0 || Row >= m_Rows)
        {
            return false;
        }

        if (Data == null)
        {
            return false;
        }

        // Reads exactly m_Cols entries from Data, one for each column of the chosen row.
        for(int i = 0; i < m_Cols; i++)
        {
            m_CellSlot[Row, i] = Data[i];
        }
        return true;
    }

    public T GetCell_Point(int Row, int Col)
    {
        if (Row < 0 || Row >= m_Rows
            || Col < 0 || Col >= m_Cols)
        {
            // An out-of-range read returns default(T), such as 0 for int, so a caller cannot tell
            // it apart from a stored default.
            return default (T);
        }

        return m_CellSlot[Row, Col];
    }

    // Success 
    //      return the value of given [Row, Col] tile 
    // Fail 
    //      return the default value when out of range 
    public T GetCell_Value(int Row, int Col)
    {
        if (Row < 0 || Row >= m_Rows
            || Col < 0 || Col >= m_Cols)
        {
            return default(T);
        }

        return m_CellSlot[Row, Col];
    }

    /// Clone.
    public void Clone(AStarCell<T> Source)
    {
        if(Source == null)
        {
            return;
        }

        // If the source is empty, CreateCell returns false and both loops below do nothing.
        CreateCell(Source.GetRows(), Source.GetCols(), default(T));

        for (int i = 0; i < m_Rows; i++)
        {
            for (int j = 0; j < m_Cols; j++)
            {
                SetCell(i, j, Source.GetCell_Value(i, j));
            }
        }
    }
    #endregion
}
