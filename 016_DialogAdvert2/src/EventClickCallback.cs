namespace Dialog.Advert2
{
  /// <summary> Zpětné volání po stisku tlačítka banneru. </summary>
  /// <param name="pressBt"> Stisknuté tlačítko. </param>
  public delegate void EventClickCallback(string pressBt);
}
