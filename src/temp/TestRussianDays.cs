/*
 * Picks one of three Russian word forms for a number, and logs the result for a fixed list of test
 * values from the context menu.
 */
using UnityEngine;

namespace temp
{
public class TestRussianDays : MonoBehaviour
{
    [SerializeField] private int[] _days = {1, 2, 5, 11, 12, 21, 22, 25, 100, 101, 111};

    [ContextMenu("Print Days")]
    private void PrintDays()
    {
        foreach (var day in _days)
            Debug.Log($"{day} {RussianDays(day)}");
    }

    private string RussianDays(int count)
    {
        // если count > 10 и count < 15 то дней
        if (count > 10 && count < 15) return "дней";

        // For 10 or more, the number is cut down to its lower digits and checked again. For 111:
        // check 11 is over 10, so num becomes 100, and 111 % 100 = 11 gives "дней". For 21: 21 %
        // 10 = 1 gives "день".
        if (count >= 10)
        {
            var num = 10;
            var check = count / num;
            while (check > 10)
            {
                num *= 10;
                check = count / num;
            }

            count %= num;
            return RussianDays(count);
        }

        // когда количество стало < 10
        if (count > 1 && count < 5)
            return "дня";

        if (count == 1) // наконец когда count остался 1
            return "день";
        
        return "дней";
    }
}
}
