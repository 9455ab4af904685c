using System.Text;
using Robot.Framework.Entities;

namespace Robot.Framework.SDK
{
    /// <summary>
    /// 回调函数
    /// </summary>
    public delegate void Receive(StringBuilder sb, StringBuilder sb1);
}
