//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Guild titles. MemberDynamicListController compares titles, so a higher title has a higher value.
/// __None and Normal are a plain member.
/// </summary>
public enum Enum_MemberTitle
{
    Enum_MemberTitle_NonMember = 0,
    Enum_MemberTitle_Member,
    Enum_MemberTitle_Elder,
    Enum_MemberTitle_Chief,

    Enum_MemberTitle__None = Enum_MemberTitle_Member,
    Enum_MemberTitle_Normal = Enum_MemberTitle_Member,
}
