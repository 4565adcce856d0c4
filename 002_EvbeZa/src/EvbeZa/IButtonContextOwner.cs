namespace EvbeZa{
	/// <summary>
	/// Receives the clicks of the buttons it owns, such as a Notification recording its Result.
	/// </summary>
	public interface IButtonContextOwner{
		void ButtonClicked(ButtonContext bcontext);
	}
}
