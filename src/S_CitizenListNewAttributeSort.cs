/*
 * Pairs a sort type with a flag for reversing the sort.
 */
using UnityEngine;

public class S_CitizenListNewAttributeSort
{

    public ENUM_CitizenListNewAttributeSortType sortType; // 정렬 타입 
    public bool reverseSort;

}
