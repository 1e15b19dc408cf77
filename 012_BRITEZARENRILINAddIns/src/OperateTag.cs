namespace BRITEZA.RENRILIN.AddIns
{
    //操作状态
    public enum OperateTag
    {
        /// <summary>
        /// The values are powers of two, but without a Flags attribute a combined value prints as a
        /// number.
        /// </summary>
        otNone = 0, //状态无
        otNew = 1, //新建非画技术线状态
        otMdy = 2, //修改非画技术线状态
        otDel = 4, //删除
    }
}
