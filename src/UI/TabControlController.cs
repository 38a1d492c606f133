namespace ENContainer.UI
{
	class TabControlController
	{
		public TabControlController()
		{
		}
	}
}
