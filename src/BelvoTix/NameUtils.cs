/*
 * Supplies flag sprite names and random Chinese-style player names.
 */
using System.Linq;
using UnityEngine;

namespace BelvoTix
{
    public static class NameUtils
    {
        /// <summary>
        /// 国旗图片名，第一个是无国旗时的默认旗
        /// </summary>
        public static readonly string[] FLAG_NAMES = new[] { "Olimpic-Movement" }
            .Concat(Resources.LoadAll<Sprite>("Graphics/Flags").Select(s => s.name).Where(n => n != "Olimpic-Movement"))
            .ToArray();

        private const string SURNAMES = "王李张刘陈杨黄赵吴周徐孙马朱胡郭何高林罗";
        private const string GIVEN_NAMES = "伟芳娜敏静强磊军洋勇艳杰涛明超秀霞平刚桂英华玉兰飞鹏辉";

        /// <summary>
        /// 随机中文名（姓加一到两个字）
        /// </summary>
        public static string getRandomChineseName(string flag)
        {
            string name = SURNAMES[Random.Range(0, SURNAMES.Length)].ToString();
            // The integer Random.Range(1, 3) gives 1 or 2, so names are two or three characters
            // long.
            int count = Random.Range(1, 3);
            for (int i = 0; i < count; i++)
            {
                name += GIVEN_NAMES[Random.Range(0, GIVEN_NAMES.Length)];
            }
            return name;
        }
    }
}
