// Attaches a handler to an element's event.
function addEvent(element, eventName, handler) {
    element.addEventListener(eventName, handler, false);
}
