using System;
using System.Windows;
using System.Windows.Data;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// An interface that controls may implement to allow reassigning transition property targets, like TransitionPath
    /// and TransitionName.
    /// 
    /// This enforces a methodology for objects that refer to a transition, so that there's somewhere to send properties 
    /// that should not necessarily be sent directly to a model--specifically, TransitionPath, and TransitionType, and to
    /// allow the host to defer data source properties, like TransitionName.
    /// </summary>
    public interface ISelectsTransition
    {
        /// <summary>
        /// Fires when the direction property has changed.
        /// </summary>
        event EventHandler<TransitionDirectionChangedEventArgs> TransitionDirectionChanged;

        /// <summary>
        /// Gets or sets the name of the transition
        /// </summary>
        string TransitionName { get; set; }
        /// <summary>
        /// The path of the transition
        /// </summary>
        string TransitionPath { get; set; }

        /// <summary>
        /// The transition category this selector targets.
        /// </summary>
        Components.UI.VideoControls.Interfaces.eTransitionTypes TransitionType { get; set; }

        /// <summary>
        /// Gets the dependency property associated with the transition name
        /// </summary>
        /// <returns>the Dependency Property on the class for the TransitionName property</returns>
        DependencyProperty GetTransitionNameProperty();

        /// <summary>
        /// Gets the dependency property associated with the transition path
        /// </summary>
        /// <returns>the Dependency Property on the class for the TransitionPath property</returns>
        DependencyProperty GetTransitionPathProperty();

        /// <summary>
        /// These flip the direction, which is reported through TransitionDirectionChanged.
        /// </summary>
        void ToggleReverse();
        void TogglePingPong();
        /// <summary>
        /// Matches the FrameworkElement.SetBinding signature, so WPF elements satisfy it directly.
        /// The host can then bind the properties returned above.
        /// </summary>
        BindingExpressionBase SetBinding(DependencyProperty dp, BindingBase binding);
    }

    /// <summary>
    /// NORMAL is 0, and is the default value.
    /// </summary>
    public enum eTransitionDirection
    {
        NORMAL,
        REVERSE,
        PINGPONG
    }


}
