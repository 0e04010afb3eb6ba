namespace Com.Common
{
    /// <summary>
    /// No explicit values, so members number from 0 in order; reordering them changes any stored
    /// values.
    /// </summary>
    public enum WhereTypeEm
    {
        Equal,      //等于
        Above,      //大于
        AboveOrEqual,  //大于等于
        Below,  //小于
        BelowOrEqual, //小于等于
        Between   //中间
    }
}
