namespace RenveLor.Core.Services
{
    /// <summary>
    /// Native colour picker that returns its choice through an out value.
    /// </summary>
    public interface IColorPickerService
    {
        /// <summary>
        /// ColorPicker를 실행시키고, 확인.취소에 따라 true, false를 넘겨준다.
        /// </summary>
        /// <param name="valueARGB">선택한 value 값.</param>
        /// <param name="initialARGB">초기화 값. [0, 0]은 투명색을 의미한다.</param>
        /// <returns></returns>
        bool ShowColorPicker(out uint valueARGB, uint initialARGB);
    }
}
