/*
 * An interface of four callbacks, each passed the Spring that raised it.
 */
using UnityEngine;

public interface SpringListener
{
    void OnSpringUpdate(Spring spring);

    void OnSpringAtRest(Spring spring);

    void OnSpringActivate(Spring spring);

    void OnSpringEndStateChange(Spring spring);
}
