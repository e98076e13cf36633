/*
 * Declares a static test method whose body is empty.
 */
using UnityEngine;

namespace IdleDefense
{
    public class Test
    {
        public static void test()
        {
        }
    }
}
