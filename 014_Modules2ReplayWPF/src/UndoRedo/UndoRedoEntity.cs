namespace Modules2.Replay.WPF.UndoRedo
{
   public enum ActionType
   {
      InsertRange = 0,
      DeleteRange,
      MoveRange
   }

   /// <summary>
   /// A reversible change; Undo followed by Redo should restore the state after the change.
   /// </summary>
   public interface IUndoRedo
   {
      /// <summary>
      /// Reverts the effect of the change. 
      /// </summary>
      void Undo();

      /// <summary>
      /// Replays the change. 
      /// </summary>
      void Redo();
   }
}
