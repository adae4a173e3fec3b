/*
 * Shows message boxes with a fixed caption: an information box with OK, or a Yes/No warning that
 * returns true only for Yes.
 */
using System.Windows.Forms;

namespace JalviBex
{
	class UIFunctions
	{
		public static void ShowMessage(string Message)
		{
			MessageBox.Show(Message, "Veltrax Transfer Services Client", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);	
		}
		
		public static bool AskQuestion(string Message)
		{
			DialogResult Result = MessageBox.Show(Message, "Veltrax Transfer Services Client", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
			if (Result==DialogResult.Yes)
			{
				return true;
			}
			return false;
		}



	}
}
