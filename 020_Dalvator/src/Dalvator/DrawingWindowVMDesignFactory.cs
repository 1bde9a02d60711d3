/*
 * Builds a design-time toolbar view model with a fresh state manager and every tool available.
 */
using System;
using Common;

namespace Dalvator;

public class DrawingWindowVMDesignFactory : DesignFactory<DrawingWindowVM> {
	public override DrawingWindowVM Create(IServiceProvider sp) {
		return new DrawingWindowVM(
			new OverlayWindowStateManager(),
			new UndoManager(null!),
			DrawingWindowVM.AllTools);
	}
}
